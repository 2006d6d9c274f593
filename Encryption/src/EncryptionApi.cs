/*
 * Encrypts and decrypts strings with Triple DES, using a key built from a password and carrying
 * the ciphertext as Base64 text. Encryption sets itself up on first use from
 * EncryptionSettings.AnonymizationPassword. Decryption needs an explicit InitializeAnonDecryption
 * call first; until then DecryptStringForAnon just returns its input. Each plaintext gets two
 * digit characters added at each end before encryption, and decryption strips them again. Both
 * setups build the key the same way and keep all state in static fields, with m_anonBlockSize
 * shared between them.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using selmcrmi;

namespace Encryption
{
	public static class EncryptionApi
	{
		/// <summary>
		/// Characters added at each end of the plaintext; DecryptStringForAnon strips the same
		/// count, so changing it breaks reading earlier output.
		/// </summary>
		private const int PADDING_LENGTH = 2;

		public static string EncryptStringForAnon(string input)
		{
			if (!m_anonEncryptionInitialized)
				InitializeAnonEncryption();

			// Padding comes from the tick counter, e.g. "x" at tick 123456 becomes "56x56", so
			// equal inputs encrypted on different ticks give different ciphertext.
			byte[] byteArrayToEncrypt = Encoding.UTF8.GetBytes(GetRandomPadding() + input + GetRandomPadding());
			// With PKCS7 padding the output is a whole number of 8-byte blocks.
			byte[] encryptedByteArray = m_anonEncryptor.TransformFinalBlock(byteArrayToEncrypt, 0, byteArrayToEncrypt.Length);
			string encryptedString = Convert.ToBase64String(encryptedByteArray);
			return encryptedString;
		}

		public static string DecryptStringForAnon(string input)
		{
			try
			{
				// Without a prior InitializeAnonDecryption call the text is passed through
				// unchanged.
				if (!AnonDecryptionInitialized)
				{
					return input;
				}
				if (string.IsNullOrEmpty(input))
				{
					return "";
				}
				// Input that is not Base64 throws FormatException, and the handler below returns
				// it as is.
				byte[] encryptedByteArray = Convert.FromBase64String(input);
				byte[] clearByteArray = m_anonDecryptor.TransformFinalBlock(encryptedByteArray, 0, encryptedByteArray.Length);
				string clearString = Encoding.UTF8.GetString(clearByteArray);
				// The padding is ASCII digits, so character and byte counts agree; "56x56" gives
				// "x".
				clearString = clearString.Substring(PADDING_LENGTH, clearString.Length - (PADDING_LENGTH * 2));
				return clearString;
			}
			catch (FormatException eFormat)
			{
				LANDETROLog.LogWarning("Format exception: {0}", eFormat.Message);
				return input;
			}
			catch (Exception e)
			{
				// Other failures, such as a wrong key producing invalid PKCS7 padding, yield an
				// empty string.
				LANDETROLog.LogError("Unable to decrypt data: {0}", e.Message);
				return string.Empty;
			}
		}

		private static string GetRandomPadding()
		{
			// Keeps only the last two characters of the millisecond tick count's decimal text;
			// 123456 gives "56".
			string paddingString = Environment.TickCount.ToString();
			paddingString = paddingString.Remove(0, paddingString.Length - PADDING_LENGTH);
			return paddingString;
		}

		private static void InitializeAnonEncryption()
		{
			if (!m_anonEncryptionInitialized)
				InitializeAnonEncryption(EncryptionSettings.AnonymizationPassword);
		}

		/// <summary>
		/// Runs once: later calls, whatever the password, are ignored. An exception is logged and
		/// leaves the flag false, so the next encryption retries.
		/// </summary>
		public static void InitializeAnonEncryption(string password)
		{
			try
			{
				if (!m_anonEncryptionInitialized)
				{
					m_anon3DesEncryptionProvider = new TripleDESCryptoServiceProvider();

					int totalKeyLength = 0;
					// The largest legal Triple DES key is 192 bits, giving a 24-byte key.
					foreach (KeySizes keySize in m_anon3DesEncryptionProvider.LegalKeySizes)
					{
						totalKeyLength = Math.Max(totalKeyLength, keySize.MaxSize);
					}
					byte[] keyByteArray = new byte[totalKeyLength / 8];
					byte[] passwordByteArray = Encoding.UTF8.GetBytes(password);
					// Password bytes past 24 are dropped, and a shorter password is filled with
					// each position's index; "abc" gives a, b, c, then 3, 4, … 23.
					int passwordByteArrayLength = Math.Min(keyByteArray.Length, passwordByteArray.Length);
					for (int i = 0; i < passwordByteArrayLength; i++)
					{
						keyByteArray[i] = passwordByteArray[i];
					}
					if (passwordByteArrayLength < keyByteArray.Length)
					{
						for (int i = passwordByteArrayLength; i < keyByteArray.Length; i++)
						{
							keyByteArray[i] = (byte)i;
						}
					}

					m_anon3DesEncryptionProvider.Key = keyByteArray;

					// Triple DES blocks are 64 bits, so the IV is 8 zero bytes, which ECB mode
					// does not use.
					foreach (KeySizes keySize in m_anon3DesEncryptionProvider.LegalBlockSizes)
					{
						m_anonBlockSize = Math.Max(m_anonBlockSize, keySize.MaxSize);
					}
					m_anonBlockSize /= 8;

					m_anon3DesEncryptionProvider.IV = new byte[m_anonBlockSize];
					m_anon3DesEncryptionProvider.Mode = CipherMode.ECB;
					m_anon3DesEncryptionProvider.Padding = PaddingMode.PKCS7;
					m_anonEncryptor = m_anon3DesEncryptionProvider.CreateEncryptor();

					m_anonEncryptionInitialized = true;
				}
			}
			catch (Exception e)
			{
				LANDETROLog.LogException(e);
			}
		}

		/// <summary>
		/// Has no already-initialized guard, so each call rebuilds the decryptor; its key matches
		/// InitializeAnonEncryption's, so the same password reverses that output.
		/// </summary>
		public static void InitializeAnonDecryption(string password)
		{
			try
			{
				m_anon3DesDecryptionProvider = new TripleDESCryptoServiceProvider();

				int totalKeyLength = 0;
				foreach (KeySizes keySize in m_anon3DesDecryptionProvider.LegalKeySizes)
				{
					totalKeyLength = Math.Max(totalKeyLength, keySize.MaxSize);
				}
				byte[] keyByteArray = new byte[totalKeyLength / 8];
				byte[] passwordByteArray = Encoding.UTF8.GetBytes(password);
				int passwordByteArrayLength = Math.Min(keyByteArray.Length, passwordByteArray.Length);
				for (int i = 0; i < passwordByteArrayLength; i++)
				{
					keyByteArray[i] = passwordByteArray[i];
				}
				if (passwordByteArrayLength < keyByteArray.Length)
				{
					for (int i = passwordByteArrayLength; i < keyByteArray.Length; i++)
					{
						keyByteArray[i] = (byte)i;
					}
				}

				m_anon3DesDecryptionProvider.Key = keyByteArray;

				foreach (KeySizes keySize in m_anon3DesDecryptionProvider.LegalBlockSizes)
				{
					// m_anonBlockSize is 8 after encryption setup; Max(8, 64) then dividing by 8
					// gives 8 again.
					m_anonBlockSize = Math.Max(m_anonBlockSize, keySize.MaxSize);
				}
				m_anonBlockSize /= 8;

				m_anon3DesDecryptionProvider.IV = new byte[m_anonBlockSize];
				m_anon3DesDecryptionProvider.Mode = CipherMode.ECB;
				m_anon3DesDecryptionProvider.Padding = PaddingMode.PKCS7;
				m_anonDecryptor = m_anon3DesDecryptionProvider.CreateDecryptor();

				AnonDecryptionInitialized = true;
			}
			catch (Exception e)
			{
				LANDETROLog.LogException(e);
			}
		}

		/// <summary>
		/// Set only once the decryptor is built; a failed setup leaves it false.
		/// </summary>
		public static bool AnonDecryptionInitialized { get; internal set; }

		private static ICryptoTransform m_anonEncryptor, m_anonDecryptor;
		private static int m_anonBlockSize;
		private static TripleDESCryptoServiceProvider m_anon3DesEncryptionProvider, m_anon3DesDecryptionProvider;
		private static bool m_anonEncryptionInitialized;
	}
}
