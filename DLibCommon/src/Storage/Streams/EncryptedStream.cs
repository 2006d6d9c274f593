using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DLibCommon.Storage.Streams
{
    /// <summary>
    /// Encrypts what is written and decrypts what is read with AES in counter mode: the byte at
    /// offset n is XORed with byte n % 16 of the AES encryption of block number n / 16. Lengths
    /// and offsets stay those of the inner stream, so any part can be read or rewritten on its
    /// own. The key is derived from the password.
    /// </summary>
    class EncryptedStream : LayerStream
    {
        private static readonly byte[] s_salt = Encoding.UTF8.GetBytes("DLibCommon.EncryptedStream");

        private readonly ICryptoTransform m_cipher;
        private readonly byte[] m_counter = new byte[16];
        private readonly byte[] m_keyBlock = new byte[16];
        private Int64 m_keyBlockNo = -1;

        public EncryptedStream(Stream innerStream, string password) : base(innerStream)
        {
            byte[] key = new Rfc2898DeriveBytes(password ?? "", s_salt, 1000).GetBytes(32);
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.None;
            m_cipher = aes.CreateEncryptor(key, new byte[16]);
        }

        private void Transform(byte[] buffer, int offset, int count, Int64 position)
        {
            for (int i = 0; i < count; i++, position++)
            {
                Int64 blockNo = position / 16;
                if (blockNo != m_keyBlockNo)
                {
                    BitConverter.GetBytes(blockNo).CopyTo(m_counter, 0);
                    m_cipher.TransformBlock(m_counter, 0, 16, m_keyBlock, 0);
                    m_keyBlockNo = blockNo;
                }
                buffer[offset + i] ^= m_keyBlock[position % 16];
            }
        }

        public override int Read(byte[] buffer, int offset, int count)
        {
            Int64 position = InnerStream.Position;
            int read = InnerStream.Read(buffer, offset, count);
            Transform(buffer, offset, read, position);
            return read;
        }

        public override void Write(byte[] buffer, int offset, int count)
        {
            byte[] data = new byte[count];
            Array.Copy(buffer, offset, data, 0, count);
            Transform(data, 0, count, InnerStream.Position);
            InnerStream.Write(data, 0, count);
        }
    }
}
