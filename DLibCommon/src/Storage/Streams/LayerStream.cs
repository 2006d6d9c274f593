/*
 * The base for stream layers. It keeps the inner stream and forwards every Stream member to it, so
 * a subclass overrides only the members it changes, as CompressedStream does for seeking, reading
 * and writing.
 */
using System;
using System.IO;

namespace DLibCommon.Storage.Streams
{
    /// <summary>
    /// A stream laid over another one. Every member passes through to the inner stream unless the
    /// layer changes it; closing the layer closes the inner stream.
    /// </summary>
    abstract class LayerStream : Stream
    {
        protected LayerStream(Stream innerStream)
        {
            // InnerStream is set only here, so a layer wraps one stream for its whole life.
            InnerStream = innerStream;
        }

        public Stream InnerStream { get; private set; }

        /// <summary>
        /// The capability flags mirror the inner stream unless a subclass overrides them.
        /// </summary>
        public override bool CanRead { get { return InnerStream.CanRead; } }
        public override bool CanSeek { get { return InnerStream.CanSeek; } }
        public override bool CanWrite { get { return InnerStream.CanWrite; } }
        public override Int64 Length { get { return InnerStream.Length; } }

        public override Int64 Position
        {
            get { return InnerStream.Position; }
            set { InnerStream.Position = value; }
        }

        public override void Flush()
        {
            InnerStream.Flush();
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            return InnerStream.Read(buffer, offset, count);
        }

        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            return InnerStream.Seek(offset, origin);
        }

        public override void SetLength(Int64 value)
        {
            InnerStream.SetLength(value);
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            InnerStream.Write(buffer, offset, count);
        }

        public override void Close()
        {
            // The layer owns the inner stream: closing the layer closes it, then Stream.Close
            // releases the layer itself.
            InnerStream.Close();
            base.Close();
        }
    }
}
