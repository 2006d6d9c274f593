using System;
using System.Security.Cryptography;
using System.Text;

namespace EncryptionModule
{
    /// <summary>
    /// Encryption of the passwords the settings keep (mail servers, credentials of checks and of
    /// other machines): AES with a key of the suite, so that every program of the suite can read
    /// them back; the same text always gives the same Base64 result.
    /// </summary>
    public static class Encrypter
    {
        private static readonly byte[] Key = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes("EventsManager stored passwords"));

        public static string Encrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            byte[] data = Encoding.UTF8.GetBytes(text);
            using (ICryptoTransform encryptor = CreateAes().CreateEncryptor())
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>
        /// A value that is not in the encrypted form (a password stored as typed) is returned as it
        /// is.
        /// </summary>
        public static string Decrypt(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";
            try
            {
                byte[] data = Convert.FromBase64String(text);
                using (ICryptoTransform decryptor = CreateAes().CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
            catch (FormatException)
            {
                return text;
            }
            catch (CryptographicException)
            {
                return text;
            }
        }

        private static Aes CreateAes()
        {
            Aes aes = Aes.Create();
            aes.Key = Key;
            aes.IV = new byte[16];
            return aes;
        }
    }
}
