/*
 * Checks two ways of hiding text. Anonymization uses the two passwords in the settings object and
 * only decrypts once decryption has been initialized with those passwords. The stored-password
 * encrypter gives repeatable output, and its decrypt hands back unchanged any text it cannot read.
 */
using Encryption;
using selmcrmi;
using Xunit;

namespace ESMTests
{
    public class EncryptionTests
    {
        [Fact]
        public void EncryptionApiAnonymizesWithTheConfiguredPasswordsAndGivesTheTextBack()
        {
            DObj anonymization = ConfigMgr.GetObject("ESM Settings.Anonymization");
            anonymization.Set("Password1", "first");
            anonymization.Set("Password2", "second");

            string anonymized = EncryptionApi.EncryptStringForAnon("server01");
            Assert.NotEqual("server01", anonymized);
            // Before decryption is set up the text stays as it is.
            Assert.Equal(anonymized, EncryptionApi.DecryptStringForAnon(anonymized));

            // Decryption is keyed by the two configured passwords joined in order, read back
            // through EncryptionSettings after the Set calls above.
            EncryptionApi.InitializeAnonDecryption(EncryptionSettings.Password1 + EncryptionSettings.Password2);
            Assert.Equal("server01", EncryptionApi.DecryptStringForAnon(anonymized));
            Assert.Equal("not base64!", EncryptionApi.DecryptStringForAnon("not base64!"));
        }

        [Fact]
        public void EncrypterGivesStoredPasswordsBackAndPassesPlainOnes()
        {
            string stored = EncryptionModule.Encrypter.Encrypt("p@ss word");
            Assert.NotEqual("p@ss word", stored);
            // Encrypting the same text twice gives the same stored form, so an unchanged password
            // keeps the same stored value.
            Assert.Equal(stored, EncryptionModule.Encrypter.Encrypt("p@ss word"));
            Assert.Equal("p@ss word", EncryptionModule.Encrypter.Decrypt(stored));
            // A password stored as typed (019 writes the mail server's so) is read as it is.
            Assert.Equal("typed", EncryptionModule.Encrypter.Decrypt("typed"));
        }
    }
}
