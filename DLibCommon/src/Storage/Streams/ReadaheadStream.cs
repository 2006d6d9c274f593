using System;
using System.IO;

namespace DLibCommon.Storage.Streams
{
    /// <summary>
    /// Reads the inner stream a whole buffer at a time and serves following reads from that
    /// buffer; a write or a length change drops the buffer.
    /// </summary>
    class ReadaheadStream : FastSeekStream
    {
        private readonly byte[] m_buffer;
        private int m_bufferCount;
        private Int64 m_bufferStart;

        public ReadaheadStream(Stream innerStream, int bufferSize) : base(innerStream)
        {
            m_buffer = new byte[bufferSize];
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            Int64 position = Position;
            if (position < m_bufferStart || position >= m_bufferStart + m_bufferCount)
            {
                m_bufferStart = position;
                m_bufferCount = base.Read(m_buffer, 0, m_buffer.Length);
            }
            count = (int)Math.Max(0, Math.Min(count, m_bufferStart + m_bufferCount - position));
            Array.Copy(m_buffer, position - m_bufferStart, buffer, offset, count);
            Position = position + count;
            return count;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            m_bufferCount = 0;
            base.Write(buffer, offset, count);
        }

        public override void SetLength(Int64 value)
        {
            m_bufferCount = 0;
            base.SetLength(value);
        }
    }
}
