using System;
using System.IO;

namespace DLibCommon.Storage.Streams
{
    /// <summary>
    /// Keeps the position itself and moves the inner stream only when a read or write starts
    /// somewhere else than where the inner stream stands, so repeated seeks to the same place
    /// (which make a file stream drop its buffer) cost nothing.
    /// </summary>
    class FastSeekStream : LayerStream
    {
        private Int64 m_position;

        public FastSeekStream(Stream innerStream) : base(innerStream)
        {
            m_position = innerStream.Position;
        }

        public override Int64 Position
        {
            get { return m_position; }
            set { Seek(value, SeekOrigin.Begin); }
        }

        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            switch (origin)
            {
                case SeekOrigin.Current:
                    offset += m_position;
                    break;
                case SeekOrigin.End:
                    offset += InnerStream.Length;
                    break;
            }
            m_position = offset;
            return m_position;
        }

        private void MoveInner()
        {
            if (InnerStream.Position != m_position)
            {
                InnerStream.Seek(m_position, SeekOrigin.Begin);
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            MoveInner();
            int read = InnerStream.Read(buffer, offset, count);
            m_position += read;
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            MoveInner();
            InnerStream.Write(buffer, offset, count);
            m_position += count;
        }
    }
}
