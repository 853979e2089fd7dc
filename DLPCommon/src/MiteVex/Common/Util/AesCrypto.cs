using System;
using System.IO;
using System.Text;
using System.Security.Cryptography;
using System.Collections;

namespace MiteVex.Common.Util
{
    // Summary:
    //     AesCrypto provides simple encyption methods utilizing the industry-standard
    //     AES methodology.
    public class AesCrypto
    {
        // Summary:
        //     Default constructor
        private AesCrypto()
        {
            // Instances are only created by AddKey, with a key and IV.
            throw new NotImplementedException("AesCrypto default constructor");
        }

        // Summary:
        //     Initializes new keys based on given values
        private AesCrypto(byte[] key, byte[] iv)
        {
            rijndael = new RijndaelManaged();
            rijndael.KeySize = kKeySize;
            // The block size follows the IV length. The 32 bytes required by the string AddKey
            // give a 256-bit Rijndael block, so every ciphertext is a multiple of 32 bytes.
            rijndael.BlockSize = iv.Length * kBitsPerByte;
            rijndael.Padding = PaddingMode.PKCS7;
            rijndael.Key = key;
            rijndael.IV = iv;
        }

        // Summary:
        //     Get a CryptoStream utilizing the current key.
        private CryptoStream getEncryptingCryptoStream(MemoryStream ms)
        {
            ICryptoTransform aesEncryptor = rijndael.CreateEncryptor();
            return new CryptoStream(ms, aesEncryptor, CryptoStreamMode.Write);
        }

        // Summary:
        //     Encrypt a byte array
        private byte[] encrypt(byte[] plainData)
        {
            if (plainData == null)
            {
                plainData = new byte[0];
            }
            ICryptoTransform aesEncryptor = rijndael.CreateEncryptor();
            // PKCS7 always adds 1 to 32 bytes. Example: 5 bytes of UTF-8 encrypt to 32 bytes (44
            // Base64 chars), and 32 bytes encrypt to 64 (88 chars). Null or empty input encrypts
            // to one full block.
            return aesEncryptor.TransformFinalBlock(plainData, 0, plainData.Length);
        }

        // Summary:
        //     Encrypt a string
        private string encrypt(string plainText)
        {
            if (plainText == null)
            {
                plainText = string.Empty;
            }
            byte[] plainTextBytes = Encoding.UTF8.GetBytes(plainText);
            return Convert.ToBase64String(encrypt(plainTextBytes));
        }

        // Summary:
        //     Decrypt a byte array
        private byte[] decrypt(byte[] cipherData)
        {
            if (cipherData == null)
            {
                cipherData = new byte[0];
            }
            ICryptoTransform aesDecryptor = rijndael.CreateDecryptor();
            return aesDecryptor.TransformFinalBlock(cipherData, 0, cipherData.Length);
        }

        // Summary:
        //     Decrypt a string
        private string decrypt(string cipherText)
        {
            if (cipherText == null)
            {
                cipherText = string.Empty;
            }
            byte[] plainBytes = decrypt(Convert.FromBase64String(cipherText));
            StringBuilder sb = new StringBuilder(Encoding.UTF8.GetString(plainBytes));
            // Trailing NUL characters are dropped after decoding, so plaintext that really ends in
            // '\0' does not round-trip.
            while (sb.Length > 0 && sb[sb.Length - 1] == 0)
            {
                sb.Length--;
            }
            return sb.ToString();
        }

        // Summary:
        //     Attempt to add the given key + parameter values with the given index and
        //     report errors
        public static void AddKey(int keyId, byte[] key, byte[] iv)
        {
            if (keys == null)
            {
                keys = new Hashtable();
            }
            try
            {
                lock (keys.SyncRoot)
                {
                    // Replaces any key already stored under the same id. A key or IV size that
                    // RijndaelManaged rejects surfaces as a plain Exception that carries only the
                    // message.
                    keys[keyId] = new AesCrypto(key, iv);
                }
            }
            catch (Exception ex)
            {
                string errString = "AesCrypt.AddKey() failed: " + ex.Message;
                throw new Exception(errString);
            }
        }

        // Summary:
        //     Add a key
        public static void AddKey(int keyId, string key1, string key2, string iv1, string iv2)
        {
            // The halves are joined as Base64 text before decoding, so the split point can fall
            // anywhere in the string. Each joined value must decode to exactly 32 bytes, which is
            // 44 Base64 chars.
            byte[] key = Convert.FromBase64String(key1 + key2);
            byte[] iv = Convert.FromBase64String(iv1 + iv2);
            if (key.Length != kBlockSize / kBitsPerByte || iv.Length != kBlockSize / kBitsPerByte)
            {
                throw new ArgumentException("key or IV was not the required length");
            }
            AddKey(keyId, key, iv);
        }

        // Summary:
        //     Indicates whether there is a key at the specified key id
        public static bool IsKeyDefined(int keyId)
        {
            bool result = false;
            if (keys != null)
            {
                lock (keys.SyncRoot)
                {
                    if (keys.ContainsKey(keyId))
                    {
                        result = true;
                    }
                }
            }
            return result;
        }

        // Summary:
        //     Removes temporary key from list of keys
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

        // Summary:
        //     Encrypt the given text utilizing the key at the given id
        public static string Encrypt(int keyId, string plainText)
        {
            AesCrypto ac = null;
            if (keys == null)
            {
                throw new Exception("AesCrypto.Encrypt(), class not initialized");
            }
            lock (keys.SyncRoot)
            {
                // Hashtable returns null for an unknown id, which is reported below as an invalid
                // key ID.
                ac = (AesCrypto)keys[keyId];
            }
            if (ac == null)
            {
                throw new ArgumentException("AesCrypto.Encrypt(): invalid key ID", "keyId");
            }
            return ac.encrypt(plainText);
        }

        // Summary:
        //     Encrypt the given text utilizing the key at the given id as byte[]
        public static byte[] Encrypt(int keyId, byte[] plainBytes)
        {
            AesCrypto ac = null;
            if (keys == null)
            {
                throw new Exception("AesCrypto.Encrypt(), class not initialized");
            }
            lock (keys.SyncRoot)
            {
                ac = (AesCrypto)keys[keyId];
            }
            if (ac == null)
            {
                throw new ArgumentException("AesCrypto.Encrypt(): invalid key ID", "keyId");
            }
            return ac.encrypt(plainBytes);
        }

        // Summary:
        //     Decrypt the given text utilizing the key at the given id
        public static string Decrypt(int keyId, string cipherText)
        {
            AesCrypto ac = null;
            if (keys == null)
            {
                throw new Exception("AesCrypto.Decrypt(), class not initialized");
            }
            lock (keys.SyncRoot)
            {
                ac = (AesCrypto)keys[keyId];
            }
            if (ac == null)
            {
                throw new ArgumentException("AesCrypto.Decrypt(): invalid key ID", "keyId");
            }
            return ac.decrypt(cipherText);
        }

        // Summary:
        //     Decrypt the given text utilizing the key at the given id as byte[]
        public static byte[] Decrypt(int keyId, byte[] cipherBytes)
        {
            AesCrypto ac = null;
            if (keys == null)
            {
                throw new Exception("AesCrypto.Decrypt(), class not initialized");
            }
            lock (keys.SyncRoot)
            {
                ac = (AesCrypto)keys[keyId];
            }
            if (ac == null)
            {
                throw new ArgumentException("AesCrypto.Decrypt(): invalid key ID", "keyId");
            }
            return ac.decrypt(cipherBytes);
        }

        // Summary:
        //     Attempt to decrypt given text.  If the given text fails decryption, return
        //     the original text.
        public static bool TryDecrypt(string cipherTextWithKeyId, out string nonCipherText)
        {
            bool result = true;
            nonCipherText = cipherTextWithKeyId;

            try
            {
                // Any failure, including a missing key or bad Base64, leaves the input unchanged
                // and returns false.
                nonCipherText = Decrypt(cipherTextWithKeyId);
            }
            catch (Exception)
            {
                result = false;
            }

            return result;
        }

        // Summary:
        //     Decrypt the given text, including private key ID, and determine key ID to
        //     use based on keyid + separator + cipher text format
        public static string Decrypt(string cipherTextWithKeyId)
        {
            string result = string.Empty;

            // default to ID=1 for unspecified key
            int keyId = 1;

            if (!string.IsNullOrEmpty(cipherTextWithKeyId))
            {
                string cipherText = null;
                // The format is "id;ciphertext". Base64 never contains ';', so text with more than
                // one separator is rejected as bad format.
                if (cipherTextWithKeyId.IndexOf(kKeyIdSeparator) >= 0)
                {
                    string[] tokens = cipherTextWithKeyId.Split(kKeyIdSeparator);
                    if (tokens.Length != 2)
                    {
                        throw new ArgumentException("bad format", "cipherTextWithKeyId");
                    }
                    if (tokens[0].Length > 0)
                    {
                        try
                        {
                            // An empty or non-numeric id silently falls back to key 1. Example:
                            // "7;..." uses key 7, while ";..." and "x;..." use key 1.
                            keyId = int.Parse(tokens[0]);
                        }
                        catch { }
                    }
                    cipherText = tokens[1];
                }
                else
                {
                    cipherText = cipherTextWithKeyId;
                }
                result = Decrypt(keyId, cipherText);
            }
            else
            {
                throw new ArgumentException("cannot be null or empty", "cipherTextWithKeyId");
            }

            return result;
        }

        // Summary:
        //     Clear all keys held by the static class
        public static void Clear()
        {
            if (keys != null)
            {
                lock (keys.SyncRoot)
                {
                    keys.Clear();
                }
            }
            // After Clear, Encrypt and Decrypt throw "class not initialized" until AddKey runs
            // again.
            keys = null;
        }

        private const int kKeySize = 256;
        /// <summary>
        /// Used only for the length check on key and IV, so both must be 256 / 8 = 32 bytes.
        /// </summary>
        private const int kBlockSize = 256;
        private const int kBitsPerByte = 8;

        // keyid and key are separated by ';', such that "index#;key"
        private const char kKeyIdSeparator = ';';

        // store temporary key at ID 0
        private const int kTemporaryKeyId = 0;

        private static Hashtable keys;

        // rijndael algorithm
        private RijndaelManaged rijndael;
    }
}
