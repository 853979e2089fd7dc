/*
 * Keeps a process-wide table of Rijndael cipher instances indexed by integer key ID, and uses the
 * chosen instance to encrypt or decrypt raw bytes, or UTF-8 text carried as Base64. AddKey creates
 * the table lazily and Clear drops it, so Encrypt and Decrypt throw until a key has been added.
 * Each static entry point looks up its instance under the table's SyncRoot lock and then calls the
 * private instance methods outside that lock. Decrypt also accepts text prefixed with a key ID and
 * a semicolon, and TryDecrypt wraps that form so it reports failure instead of throwing.
 */
namespace MiteVex.Common.Util
{
	public class AesCrypto
	{
		private const int kKeySize = 256;		// expressed in bits
		private const int kBlockSize = 256;		// expressed in bits
		private const int kBitsPerByte = 8;
		private const char kKeyIdSeparator = ';';
		/// <summary>
		/// The only ID that RemoveTemporaryKey removes.
		/// </summary>
		private const int kTemporaryKeyId = 0;

        /// <summary>
        /// Maps boxed int key IDs to AesCrypto instances; null until the first AddKey and again
        /// after Clear.
        /// </summary>
        static private System.Collections.Hashtable keys;
        /// <summary>
        /// Configured once in the constructor; every encrypt or decrypt call creates a fresh
        /// transform from it.
        /// </summary>
        private System.Security.Cryptography.RijndaelManaged rijndael;

		private AesCrypto(byte[] key, byte[] iv)
		{
            rijndael = new System.Security.Cryptography.RijndaelManaged();
			rijndael.KeySize = kKeySize;
			// The block size follows the IV length, so a 32-byte IV gives a 256-bit block, which
			// is what the string overload of AddKey always supplies.
			rijndael.BlockSize = iv.Length * kBitsPerByte;
			// PKCS7 padding lets input of any length be encrypted, so even empty input produces
			// one full block of ciphertext.
			rijndael.Padding = System.Security.Cryptography.PaddingMode.PKCS7;
			rijndael.Key = key;
			rijndael.IV = iv;
		}

        private System.Security.Cryptography.CryptoStream getEncryptingCryptoStream(System.IO.MemoryStream ms)
        {
            System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor();
            return new System.Security.Cryptography.CryptoStream(ms, encryptor, System.Security.Cryptography.CryptoStreamMode.Write);
        }

        private byte[] encrypt(byte[] plainData)
        {
            // Null is treated as empty input, so it yields a single padding block rather than an
            // exception.
            if (plainData == null)
            {
                plainData = new byte[0];
            }
            System.Security.Cryptography.ICryptoTransform encryptor = rijndael.CreateEncryptor();
            // One TransformFinalBlock call processes the whole buffer and adds the final padding.
            return encryptor.TransformFinalBlock(plainData, 0, plainData.Length);
        }

        private string encrypt(string plainText)
        {
            if (plainText == null)
            {
                plainText = string.Empty;
            }
            System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
            byte[] plainData = utf8.GetBytes(plainText);
            byte[] cipherData = encrypt(plainData);
            return System.Convert.ToBase64String(cipherData);
        }

        private byte[] decrypt(byte[] cipherData)
        {
            // Null is treated as empty input, matching encrypt.
            if (cipherData == null)
            {
                cipherData = new byte[0];
            }
            System.Security.Cryptography.ICryptoTransform decryptor = rijndael.CreateDecryptor();
            return decryptor.TransformFinalBlock(cipherData, 0, cipherData.Length);
        }

        private string decrypt(string cipherText)
        {
            if (cipherText == null)
            {
                cipherText = string.Empty;
            }
            System.Text.Encoding utf8 = System.Text.Encoding.UTF8;
            System.Text.StringBuilder sb;
            // Throws FormatException when the text is not valid Base64.
            byte[] cipherData = System.Convert.FromBase64String(cipherText);
            byte[] plainData = decrypt(cipherData);
            sb = new System.Text.StringBuilder(utf8.GetString(plainData));
            // Trailing NUL characters are stripped, so decrypted text "ab\0\0" is returned as
            // "ab".
            while (sb.Length > 0 && sb[sb.Length - 1] == (char)0)
            {
                sb.Length--;
            }
            return sb.ToString();
        }

		public static void AddKey(int keyId, byte[] key, byte[] iv)
		{
            // The table is created here on first use and again after Clear has set it to null.
            if (keys == null)
            {
                keys = new System.Collections.Hashtable();
            }
			try
			{
				lock(keys.SyncRoot)
				{
					// Assigning through the indexer replaces any existing entry with the same ID,
					// where Add would throw.
					keys[keyId] = new AesCrypto(key, iv);
				}
			}
            catch (System.Exception ex)
            {
                // Any failure, such as a key size the cipher rejects, is rethrown wrapped in
                // NvException.
                throw new MiteVex.Common.Exceptions.NvException("AesCrypt.AddKey() failed",
                                                        ex, 10010);
            }
		}
 
		public static void AddKey(int keyId, string key1, string key2, string iv1, string iv2)
		{
            // The two halves are joined before decoding, so the split may fall anywhere in the
            // Base64 text.
            byte[] k = System.Convert.FromBase64String(key1 + key2);
			byte[] iv = System.Convert.FromBase64String(iv1 + iv2);
			// Both values must decode to 32 bytes, giving a 256-bit key and a 256-bit block size.
			if (k.Length != 32 || iv.Length != 32)
			{
				throw new System.ArgumentException("key or IV was not the required length");
			}
			AddKey(keyId, k, iv);
		}

		public static bool IsKeyDefined(int keyId)
		{
			bool rc=false;
            if (keys != null)
            {
                lock (keys.SyncRoot)
                {
                    if (keys.ContainsKey(keyId))
                    {
                        rc = true;
                    }
                }
            }
			return rc;
		}

		/// <summary>
		/// Removes only ID 0, and does nothing if that entry is absent or no table exists.
		/// </summary>
		public static void RemoveTemporaryKey()
		{
            if (keys != null)
            {
                lock (keys.SyncRoot)
                {
                    if (keys.ContainsKey(kTemporaryKeyId))
                    {
                        keys.Remove(kTemporaryKeyId);
                    }
                }
            }
		}

        public static string Encrypt(int keyId, string plainText)
        {
            AesCrypto aesCrypto = null;
            if (keys == null)
            {
                throw new MiteVex.Common.Exceptions.NvException("AesCrypto.Encrypt(), class not initialized",
                                                                        10009);
            }
            // Hashtable returns null for a missing ID, which the check below turns into an
            // ArgumentException.
            lock (keys.SyncRoot)
            {
                aesCrypto = (AesCrypto)keys[keyId];
            }
            if (aesCrypto == null)
            {
                throw new System.ArgumentException("AesCrypto.Encrypt(): invalid key ID", "keyId");
            }
            // Encryption runs outside the lock, using the shared instance.
            return aesCrypto.encrypt(plainText);
        }

        public static byte[] Encrypt(int keyId, byte[] plainBytes)
        {
            AesCrypto aesCrypto = null;
            if (keys == null)
            {
                throw new MiteVex.Common.Exceptions.NvException("AesCrypto.Encrypt(), class not initialized",
                                                                        10009);
            }
            lock (keys.SyncRoot)
            {
                aesCrypto = (AesCrypto)keys[keyId];
            }
            if (aesCrypto == null)
            {
                throw new System.ArgumentException("AesCrypto.Encrypt(): invalid key ID", "keyId");
            }
            return aesCrypto.encrypt(plainBytes);
        }

        public static string Decrypt(int keyId, string cipherText)
        {
            AesCrypto aesCrypto = null;
            if(keys == null)
            {
                throw new MiteVex.Common.Exceptions.NvException("AesCrypto.Decrypt(), class not initialized",
                                                                        10009);
            }
            lock (keys.SyncRoot)
            {
                aesCrypto = (AesCrypto)keys[keyId];
            }
            if (aesCrypto == null)
            {
                throw new System.ArgumentException("AesCrypto.Decrypt(): invalid key ID", "keyId");
            }
            return aesCrypto.decrypt(cipherText);
        }

        public static byte[] Decrypt(int keyId, byte[] cipherBytes)
        {
            AesCrypto aesCrypto = null;
            if(keys == null)
            {
                throw new MiteVex.Common.Exceptions.NvException("AesCrypto.Decrypt(), class not initialized",
                                                                        10009);
            }
            lock (keys.SyncRoot)
            {
                aesCrypto = (AesCrypto)keys[keyId];
            }
            if (aesCrypto == null)
            {
                throw new System.ArgumentException("AesCrypto.Decrypt(): invalid key ID", "keyId");
            }
            return aesCrypto.decrypt(cipherBytes);
        }

        /// <summary>
        /// On success the out value holds the plaintext and the result is true; on any exception it
        /// keeps the input unchanged and the result is false.
        /// </summary>
        public static bool TryDecrypt(string cipherTextWithKeyId, out string nonCipherText)
        {
            bool rc = true;
            nonCipherText = cipherTextWithKeyId;
            try
            {
                nonCipherText = AesCrypto.Decrypt(cipherTextWithKeyId);
            }
            catch
            {
                rc = false;
            }
            return rc;
        }

        public static string Decrypt(string cipherTextWithKeyId)
        {
            string plainText = System.String.Empty;
            // Key ID 1 is used when there is no prefix, the prefix is empty, or the prefix does
            // not parse as an integer.
            int keyId = 1;
            if (!(MiteVex.Common.Util.StringUtil.IsNullOrEmpty(cipherTextWithKeyId)))
            {
                string cipherText = null;
                if (cipherTextWithKeyId.IndexOf(kKeyIdSeparator) >= 0)
                {
                    string[] parts = cipherTextWithKeyId.Split(new char[] { kKeyIdSeparator });
                    // Text with more than one separator, for example "1;a;b", is rejected.
                    if (parts.Length != 2)
                    {
                        throw new System.ArgumentException("bad format", "cipherTextWithKeyId");
                    }
                    if (parts[0].Length > 0)
                    {
                        try
                        {
                            // For example, "3;QUJD" selects key 3 and leaves "QUJD" as the
                            // ciphertext.
                            keyId = int.Parse(parts[0]);
                        }
                        catch
                        {
                            // use default, value is already set
                        }
                    }
                    cipherText = parts[1];
                }
                else
                {
                    cipherText = cipherTextWithKeyId;
                }
                plainText = AesCrypto.Decrypt(keyId, cipherText);
            }
            else
            {
                // Null or empty input is rejected before any parsing.
                throw new System.ArgumentException("cannot be null or empty", "cipherTextWithKeyId");
            }
            return plainText;
        }

        /// <summary>
        /// After this, Encrypt and Decrypt throw "not initialized" and IsKeyDefined returns false
        /// until AddKey is called again.
        /// </summary>
        public static void Clear()
        {
            if (keys != null)
            {
                lock (keys.SyncRoot)
                {
                    keys.Clear();
                }
            }
            keys = null;
        }

	}
}
