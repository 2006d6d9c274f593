/*
 * StreamFactory opens files as stacks of wrapper streams: a FileStream, optionally an
 * AutoGrowingStream, then a HeaderStream and a FastSeekStream, and for values and flat streams an
 * EncryptedStream on top while encryption is on. Each Create method picks its own layers and
 * padding, and the transaction stream stays a bare FileStream. EnableEncryption stores a password
 * that affects only streams created afterwards. ExtractHeaderStream walks down the same wrappers
 * to reach the HeaderStream.
 */
using System;
using System.Runtime.InteropServices;
using DLibCommon.Storage.Streams;
using System.IO;
using System.Security.AccessControl;
using System.Security.Principal;

namespace DLibCommon.Storage
{
    class StreamFactory
    {
        private const  bool USE_COMPRESSION = false;
        bool m_useEncryption = false;

        [DllImport("kernel32.dll")]
        public static extern int DeviceIoControl(IntPtr hDevice, int dwIoControlCode, ref short lpInBuffer, Int32 nInBufferSize, IntPtr lpOutBuffer, int nOutBufferSize, ref int lpBytesReturned, IntPtr lpOverlapped);
        int FSCTL_SET_COMPRESSION = 0x9C040;
        /// <summary>
        /// CompressNTFSFile does not use these values; it only logs that compression is disabled.
        /// </summary>
        short COMPRESSION_FORMAT_DEFAULT = 1;

        string m_password = "";

        /// <summary>
        /// Streams already open keep the layers they were built with.
        /// </summary>
        public void EnableEncryption(string password)
        {
            m_useEncryption = true;
            m_password = password;
        }

        public void DisableDecryption()
        {
            // Only the flag is cleared, and the stored password stays.
            m_useEncryption = false;
        }

        public bool UseEncryption { get { return m_useEncryption; } }

        public Stream CreateValuesStream(string fileName)
        { 
            Stream stream;
            
            // FileShare.None makes any second open of the same file fail while this stream is
            // open.
            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);
            if ( UseEncryption ) 
            {
                // The encryption layer is outermost, so data is encrypted before it reaches
                // FastSeekStream and the header and file layers below.
                stream = new EncryptedStream(stream,m_password);
            }

            return stream;
        }
        
        
        /// <summary>
        /// Used from other classes, ids, pages, events, etc. as just a simple stream, but will contain a headerstream and a fastseek stream.
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Stream CreateSimpleStream(string fileName,bool autoGrow)
        {
            Stream stream;

            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            if ( autoGrow )
                stream = new DLibCommon.Storage.Streams.AutoGrowingStream(stream,8*1024*1024);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);

            return stream;
        }

        public Stream CreateIdsStream(string fileName)
        { 
            Stream stream;
            
            //autogrowing stream for supporting a bit of size growing. 
            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            stream = new DLibCommon.Storage.Streams.AutoGrowingStream(stream,8*1024*1024);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);

            return stream;
        }

        public Stream CreateFlatNumericPosStream(string fileName)
        {
            Stream stream;

            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            // An encrypted flat stream gets no AutoGrowingStream, so its file grows only by what
            // is written.
            if (!UseEncryption)
                stream = new DLibCommon.Storage.Streams.AutoGrowingStream(stream, 8 * 1024 * 1024);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);
            if (UseEncryption)
            {
                stream = new EncryptedStream(stream, m_password);
            }

            return stream;
        }

        public Stream CreateFlatValuesDataStream(string fileName)
        {
            Stream stream;

            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            if (!UseEncryption)
                stream = new DLibCommon.Storage.Streams.AutoGrowingStream(stream, 1024*1024);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);
            if (UseEncryption)
            {
                stream = new EncryptedStream(stream, m_password);
            }

            return stream;
        }

        private void CompressNTFSFile(Stream stream)
        {
            LANDETROLog.LogInfo("Compression is disabled, no file will be compressed.");
        }

        /// <summary>
        /// Opens a stream for saving pseudorows
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Stream CreatePRowsStream(string fileName)
        {
            Stream stream;
            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            stream = new DLibCommon.Storage.Streams.AutoGrowingStream(stream, 8 * 1024 * 1024);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);
            return stream;
        }

        /// <summary>
        /// Opens a stream for saving all the information stored in a pseudorow's dynamic key value hash. This respects the position for each id's map. 
        /// </summary>
        /// <param name="fileName"></param>
        /// <returns></returns>
        public Stream CreatePRowsDynStream(string fileName)
        {
            Stream stream;
            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);
            stream = new DLibCommon.Storage.Streams.AutoGrowingStream(stream, 8 * 1024 * 1024);
            stream = new DLibCommon.Storage.Streams.HeaderStream(stream, 512);
            stream = new DLibCommon.Storage.Streams.FastSeekStream(stream);

            return stream;
        }

        public Stream CreateTransactionStream(string fileName)
        {
            Stream stream;

            // With no HeaderStream layer, ExtractHeaderStream logs an error and returns null for
            // this stream.
            stream = new FileStream(fileName, FileMode.OpenOrCreate, FileAccess.ReadWrite, FileShare.None);

            return stream;
        }

        public static HeaderStream ExtractHeaderStream(Stream stream)
        {
            //1: strip it from top.
            if (stream is HeaderStream)
            {
                return (HeaderStream)stream;
            }
            // Each known wrapper is unwrapped until a HeaderStream is found. Example: an encrypted
            // values stream goes EncryptedStream → FastSeekStream → HeaderStream in two steps.
            // AutoGrowingStream is not unwrapped, but every factory stack places it below the
            // HeaderStream, so it is never reached.
            if (stream is FastSeekStream)
            {
                return ExtractHeaderStream(((FastSeekStream)stream).InnerStream);
            }
            if (stream is EncryptedStream)
            {
                return ExtractHeaderStream(((EncryptedStream)stream).InnerStream);
            }
            if (stream is CompressedStream)
            {
                return ExtractHeaderStream(((CompressedStream)stream).InnerStream);
            }
            if (stream is ReadaheadStream)
            {
                return ExtractHeaderStream(((ReadaheadStream)stream).InnerStream);
            }
            LANDETROLog.LogError("Function invoked with bad parameter. No HeaderStream can be found.");
            return null;
        }
    }
}
