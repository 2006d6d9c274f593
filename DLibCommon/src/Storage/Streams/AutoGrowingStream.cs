/*
 * AutoGrowingStream keeps a logical length separate from the inner stream's physical length. A
 * write that runs past the physical end grows the file by the write size plus padding, so later
 * writes fit without another resize. Length reports the logical length, reads stop there, and
 * Close trims the file back to it. Example: with a padding of 8 MiB, a 100-byte write at 0 on an
 * empty file sets the physical length to 8,388,708 and the logical length to 100; Close cuts the
 * file to 100.
 */
using System;
using System.IO;

namespace DLibCommon.Storage.Streams
{
    //NOT THREAD SAFE.
    //add padding while putting things in
    //keep length locally
    class AutoGrowingStream : Stream
    {
        int m_paddingSize;
        readonly Stream m_innerStream;
        private Int64 m_reportedLength;

        public AutoGrowingStream(Stream innerStream, int paddingSize)
        {
            m_innerStream = innerStream;
            // A negative padding is treated as 0.
            m_paddingSize = paddingSize > 0 ? paddingSize : 0;
            // A file that was never trimmed by Close reports its padded physical size as its
            // logical length.
            m_reportedLength = m_innerStream.Length;
        }

        public override bool CanRead
        {
            get { return m_innerStream.CanRead; }
        }

        public override bool CanSeek
        {
            get { return m_innerStream.CanSeek; }
        }

        public override bool CanWrite
        {
            get { return m_innerStream.CanWrite; }
        }

        public override void Flush()
        {
            m_innerStream.Flush();
        }

        public override Int64 Length
        {
            get { return m_reportedLength; }
        }

        public override Int64 Position
        {
            get
            {
                return m_innerStream.Position;
            }
            set
            {
                // Setting Position beyond the logical length throws, while Seek to the same place
                // extends the logical length.
                if (value > m_reportedLength)
                {
                    throw new EndOfStreamException(String.Format("Attempt to position the file pointer at {0}, beyond the logical stream length {1}.", value, m_reportedLength));
                }
                else
                {
                    m_innerStream.Position = value;
                }
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            if ((m_innerStream.Position + count) > m_reportedLength)
            {
                // Reads are cut off at the logical end, so the padding beyond it reads as end of
                // data.
                count = (int)(m_reportedLength - m_innerStream.Position);
            }

            return m_innerStream.Read(buffer, offset, count);
        }

        public override Int64 Seek(Int64 offset, SeekOrigin origin)
        {
            Int64 result = m_innerStream.Seek(offset, origin);

            // Seeking past the logical end marks the skipped bytes as data. Example: with logical
            // length 100 and padding still present, a seek to 500 makes the length 500. Past the
            // physical end, SetLength makes both lengths equal to the target.
            if (result > m_reportedLength)
            {
                if (result > m_innerStream.Length)
                {
                    SetLength(result);
                }
                else
                {
                    m_reportedLength = result;
                }
            }

            return result;
        }

        public override void SetLength(Int64 value)
        {
            m_innerStream.SetLength(value);
            m_reportedLength = m_innerStream.Length;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            Int64 oldLength = m_innerStream.Length;
            if ((m_innerStream.Position + count) > oldLength)
            {
                // The new size is the old physical length plus the write size plus padding,
                // measured from the old length rather than from the position.
                m_innerStream.SetLength(oldLength + count + m_paddingSize);
            }
            m_innerStream.Write(buffer, offset, count);

            Int64 currPos = m_innerStream.Position;
            // The logical length follows the furthest byte ever written.
            if (currPos > m_reportedLength)
            {
                m_reportedLength = currPos;
            }
        }

        public override void Close()
        {
            if (m_innerStream.CanSeek && m_innerStream.Length > m_reportedLength)
            {
                // The unused padding is removed before closing, so the file on disk ends at the
                // logical length.
                m_innerStream.SetLength(m_reportedLength);
            }
            m_innerStream.Close();
        }
    }
}
