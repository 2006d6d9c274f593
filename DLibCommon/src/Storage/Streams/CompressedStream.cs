/*
 * Compresses writes and decompresses reads on top of the inner stream. The first Read or Write
 * creates a single DeflateStream in the matching mode, and every later call goes through it. The
 * DeflateStream is opened with leaveOpen, so closing it leaves the inner stream open;
 * LayerStream.Close then closes the inner stream.
 */
using System;
using System.IO;
using System.IO.Compression;

namespace DLibCommon.Storage.Streams
{
    /// <summary>
    /// Deflates what is written to the inner stream and inflates what is read from it, from start
    /// to end: it can be read or written, not both, and cannot seek.
    /// </summary>
    class CompressedStream : LayerStream
    {
        /// <summary>
        /// Null until the first Read or Write, which also fixes its mode for the life of the
        /// stream.
        /// </summary>
        private DeflateStream m_deflate;

        public CompressedStream(Stream innerStream) : base(innerStream)
        {
        }

        /// <summary>
        /// Seeking, length and position are refused because offsets in the compressed data do not
        /// match offsets in the uncompressed data.
        /// </summary>
        public override bool CanSeek { get { return false; } }

        public override Int64 Length { get { throw new NotSupportedException(); } }

        public override Int64 Position
        {
            get { throw new NotSupportedException(); }
            set { throw new NotSupportedException(); }
        }

        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            throw new NotSupportedException();
        }

        public override void SetLength(Int64 value)
        {
            throw new NotSupportedException();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if (m_deflate == null)
                m_deflate = new DeflateStream(InnerStream, CompressionMode.Decompress, true);
            return m_deflate.Read(buffer, offset, count);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            if (m_deflate == null)
                m_deflate = new DeflateStream(InnerStream, CompressionMode.Compress, true);
            m_deflate.Write(buffer, offset, count);
        }

        public override void Flush()
        {
            if (m_deflate != null)
                m_deflate.Flush();
            // Flushes the deflate layer first so its pending output reaches the inner stream
            // before the inner stream is flushed.
            InnerStream.Flush();
        }

        public override void Close()
        {
            // Closing DeflateStream writes its final compressed block into the inner stream; it
            // must come before base.Close, which closes that stream.
            if (m_deflate != null)
                m_deflate.Close();
            base.Close();
        }
    }
}
