/*
 * Encrypts and decrypts strings with a Rijndael cipher. The key and IV are derived once, in the
 * static constructor, from two constant strings by PBKDF2 (Rfc2898DeriveBytes). Encrypt turns the
 * text's UTF-16 bytes into Base64 ciphertext, and Decrypt reverses that. Decrypt throws on bad
 * input, while TryDecrypt and Encrypt catch any failure and return their input unchanged.
 */
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;

namespace DLPConsoleWPF.Core
{
    public static class DLPCrypter
    {
        private const string ENCRYPTION_KEY = "ENCRYPTION_KEY_PLACEHOLDER";
        private const string SALT_KEY = "SALT_KEY_PLACEHOLDER";

        private static readonly byte[] SALT;
        private static readonly byte[] key;
        private static readonly byte[] iv;
        private static readonly Rfc2898DeriveBytes keyGenerator;

        static DLPCrypter()
        {
            SALT = (Encoding.ASCII.GetBytes(SALT_KEY));
            keyGenerator = new Rfc2898DeriveBytes(ENCRYPTION_KEY, SALT);

            // GetBytes keeps reading one derived stream, so the IV is the 16 bytes that follow the
            // 32 key bytes. Swapping these two calls would change both values and make existing
            // ciphertext undecryptable.
            key = keyGenerator.GetBytes(32);
            iv = keyGenerator.GetBytes(16);
        }

        public static string TryDecrypt(string input)
        {
            try
            {
                return Decrypt(input);
            }
            catch
            {
                System.Console.WriteLine("String Decryption Failed, Return \"AS IS\"");
                // Values that are not valid Base64 ciphertext under this key, such as text stored
                // unencrypted, pass through unchanged.
                return input;
            }
        }

        public static string Encrypt(string inputText)
        {
            // Null strings can't be encoded, so an empty string is encoded instead.
            if (inputText == null)
            {
                inputText = "";
            }

            try
            {
                RijndaelManaged rijndaelCipher = new RijndaelManaged();

                rijndaelCipher.Key = key;
                rijndaelCipher.IV = iv;

                byte[] plainText = Encoding.Unicode.GetBytes(inputText);

                using (ICryptoTransform encryptor = rijndaelCipher.CreateEncryptor())
                using (MemoryStream memoryStream = new MemoryStream())
                using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                {
                    cryptoStream.Write(plainText, 0, plainText.Length);
                    // FlushFinalBlock writes the padded last block, and without it ToArray would
                    // miss the tail of the ciphertext.
                    cryptoStream.FlushFinalBlock();

                    return Convert.ToBase64String(memoryStream.ToArray());
                }
            }
            catch
            {
                // On failure the plaintext itself is returned, or an empty string if the input was
                // null.
                return inputText;
            }
        }

        public static string Decrypt(string inputText)
        {
            RijndaelManaged rijndaelCipher = new RijndaelManaged();
            // FromBase64String throws FormatException on non-Base64 input, and Decrypt lets it
            // propagate to the caller, here TryDecrypt.
            byte[] encryptedData = Convert.FromBase64String(inputText);

            using (ICryptoTransform decryptor = rijndaelCipher.CreateDecryptor(key, iv))
            using (MemoryStream memoryStream = new MemoryStream(encryptedData))
            using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
            {
                // Removing the padding leaves the plaintext no longer than the ciphertext, so this
                // buffer is large enough, and only the first totalLenth bytes are decoded.
                byte[] originalData = new byte[encryptedData.Length];
                int totalLenth = cryptoStream.Read(originalData, 0, originalData.Length);

                return Encoding.Unicode.GetString(originalData, 0, totalLenth);
            }
        }
    }
}
