/*
 * Serializable record of a connection's name, path, encryption flag and encryption password.
 */
using System;

namespace DLibCommon
{
    [Serializable]
    public class DConnectionInfo
    {
        public string EncryptionPassword { get; set; }

        public bool IsEncrypted { get; set; }

        public string Name { get; set; }

        public string Path { get; set; }
    }
}
