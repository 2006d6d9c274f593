using System;
using System.IO;

namespace DLibCommon.Storage.Streams
{
    /// <summary>
    /// Keeps the first headerSize bytes of the inner stream for a header: offset 0 of this stream
    /// is offset headerSize of the inner one. A shorter inner stream is extended to hold the
    /// header.
    /// </summary>
    class HeaderStream : LayerStream
    {
        readonly int m_headerSize;

        public HeaderStream(Stream innerStream, int headerSize) : base(innerStream)
        {
            m_headerSize = headerSize;
            if (InnerStream.Length < m_headerSize)
            {
                InnerStream.SetLength(m_headerSize);
            }
            InnerStream.Seek(m_headerSize, SeekOrigin.Begin);
        }

        public override Int64 Length
        {
            get { return InnerStream.Length - m_headerSize; }
        }

        public override Int64 Position
        {
            get { return InnerStream.Position - m_headerSize; }
            set { InnerStream.Position = value + m_headerSize; }
        }

        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            if (origin == SeekOrigin.Begin)
            {
                offset += m_headerSize;
            }
            return InnerStream.Seek(offset, origin) - m_headerSize;
        }

        public override void SetLength(Int64 value)
        {
            InnerStream.SetLength(value + m_headerSize);
        }
    }
}
