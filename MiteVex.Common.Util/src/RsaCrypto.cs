using System;
using System.Collections;
using System.Security.Cryptography;
using System.Text;

using MiteVex.Common.Exceptions;

namespace MiteVex.Common.Util
{
	
		/// <summary>
		/// Encrypts, decrypts, generates signatures, and verifies 
		/// signatures of a given plain text message (or pass phrase) using the RSA algorithm.
		/// </summary>
		/// <remarks>
		/// Routines derived from:
		/// http://msdn.microsoft.com/msdnmag/issues/02/07/Crypto/default.aspx
		/// </remarks>
		public class RsaCrypto 
		{
			#region external data ---------------------------------
		    /// <summary>
		    /// This key holds only Modulus and Exponent, with no private parts. An entry built from
		    /// it can encrypt and verify, but Decrypt returns an empty string and Sign throws.
		    /// </summary>
		    public const string kPublicKey1 = 
				"<RSAKeyValue>\r\n" + 
				"  <Modulus>" + 
				"rpPj8jKC9ZsQ0n0PaWGxay43Ay0egY//IIzgv8ST2604" + 
				"BEEkjgMhYHAL3rZ5/V9ttbNFJlAKkpNZFkPFthdO" + 
				"FAeAjoY1vRMbjkOAMewwhC0A14TPZSPgfYUY2Xrj" + 
				"HJv38Po/Wtti6a3BkfupxTHCz4Mvn0005g14ZdEL" + 
				"GYe8ngs=" + 
				"</Modulus>\r\n" + 
				"  <Exponent>AQAB</Exponent>\r\n" + 
				"</RSAKeyValue>";
			#endregion external data ------------------------------


			#region private constructors --------------------------
			
			private RsaCrypto()
				{
				// Instances are created only by AddKey, through the key-string constructor.
				throw new NotImplementedException("RsaCrypto default constructor");
				}
			
			/// <summary>
			/// RSA parameters (public and private key) are passed to the
			/// constructor, imported into an instance of
			/// CryptoServiceProvider object, and stored for later use.
			/// </summary>
			/// 
			/// <param name="key"> RSA public and private key.
			/// </param>
			private RsaCrypto(String key)
				{
					CspParameters csp = new CspParameters ();
					// prevents screen prompting
					csp.Flags = CspProviderFlags.NoPrompt; 
					rsaProvider = new RSACryptoServiceProvider(csp);
					// Accepts either a public-only key or a full key pair in the XML format of
					// kPublicKey1. A malformed string throws here, and AddKey wraps that error.
					rsaProvider.FromXmlString(key);
				}

			#endregion private constructors -----------------------

			#region processing methods ----------------------------
			/// <summary>
			/// Performs the actual encryption.
			/// </summary>
			/// 
			/// <param name="plainText"> 
			/// Plain text to be encrypted.  
			/// </param>
			///             
			/// <returns> 
			/// Cipher text result.
			/// </returns>
			private String encrypt(String plainText) 
				{
					// With false, PKCS#1 v1.5 padding is used, which limits the UTF-8 bytes to the
					// key size in bytes minus 11. Longer input throws CryptographicException to
					// the caller.
					if (plainText == null)
						{
						// A null input is encrypted as the empty string, so it decrypts back to ""
						// rather than null.
						plainText = "";
						}

					// encode plain text to UTF-8 byte-stream
					byte[] clearText = Encoding.UTF8.GetBytes(plainText);

					// encrypt the clear text 
					byte[] encryptedText = rsaProvider.Encrypt(clearText, false);

					// return base64 encoded encrypted result
					return Convert.ToBase64String(encryptedText);
				}

			/// <summary>
			/// Performs the actual decryption.
			/// </summary>
			/// 
			/// <param name="cipherText"> 
			/// Cipher text to be decrypted.  
			/// </param>
			///             
			/// <returns> 
			/// Plain text result.
			/// </returns>
			private String decrypt(String cipherText) 
				{
					// Any failure yields an empty string: bad base64, a wrong key or a public-only
					// key. This cannot be told apart from decrypting an encrypted empty string.
					string retval = string.Empty;
					if (cipherText == null)
						{
						cipherText = "";
						}

					try
					{
						// base64 decode cipher text back to encrypted byte-stream
						byte[] encryptedText = Convert.FromBase64String(cipherText);

						// decrypt the encrypted text 
						byte[] clearText = rsaProvider.Decrypt(encryptedText, false);
						// convert into UTF-8 string result

						retval = Encoding.UTF8.GetString(clearText);
					}
					catch {}
					
					return retval;
				}


			/// <summary>
			/// Performs the actual signing.
			/// </summary>
			/// 
			/// <param name="plainText"> 
			/// String to be signed.  
			/// </param>
			///             
			/// <returns> 
			/// Base64 encoded signature.
			/// </returns>
			private String sign(String plainText) 
				{
					// instantiate SHA1 object
					SHA1CryptoServiceProvider sha1Provider = 
							new SHA1CryptoServiceProvider();
					// encode document text string to byte-stream
					byte[] clearText = Encoding.UTF8.GetBytes(plainText);
					// sign digest using the RSA (i.e. the private)
					// key & SHA1 provider and
					// return base64-encoded Signature data
					byte[] sig = rsaProvider.SignData(clearText,
														sha1Provider);
					// Signing has no catch, unlike verification. A null text, or a key without
					// private parts, throws to the caller.
					return Convert.ToBase64String(sig);
				}

			/// <summary>
			/// Performs verification of the signature.
			/// </summary>
			/// 
			/// <param name="plainText"> 
			/// Plain text associated with the signature.  
			/// </param>
			/// 
			/// <param name="signature"> 
			/// Base64 encoded signature.  
			/// </param>
			///  
			/// <returns> 
			/// True if the signature is valid.
			/// </returns>

			private bool verifySignature(string plainText,  string signature)
				{
				// Any exception, such as malformed base64 or null input, counts as a failed
				// verification, so this only ever returns true or false.
				bool retval = false;
				try
				{
					// instantiate SHA1 object
					SHA1CryptoServiceProvider sha1Provider = new SHA1CryptoServiceProvider();
					// encode document text string to byte-stream
					byte[] clearText = Encoding.UTF8.GetBytes(plainText);
					// decode base64 encoded signature back to byte-stream
					byte[] sig = Convert.FromBase64String(signature);
					retval = rsaProvider.VerifyData(clearText, sha1Provider, sig);
				}
				catch {}

			return retval;
			}

			#endregion processing methods -------------------------
	
			#region static methods -------------------------------------------

			/// <summary>
			/// Without a table (before any AddKey, or after Clear) this throws NvException 10009.
			/// An unknown id throws ArgumentException, because the Hashtable indexer returns null
			/// for an absent key.
			/// </summary>
			private static RsaCrypto getEntry (int keyId)
				{
				if (keys == null)
					{
					throw new NvException("RsaCrypto: class not initialized", 10009);
					}
				RsaCrypto entry = (RsaCrypto) keys[keyId];
				if (entry == null)
				{
					throw new ArgumentException("RsaCrypto: invalid key ID", "keyId");
				}
				return entry;
				}
		
        /// <summary>
        /// Add the specified key to the hashtable of keys.
		/// </summary>
        /// <param name="keyId"> Integer used to identify the key.  </param>
        /// <param name="key"> the specified RSA private key.  </param>
		///             
        /// <returns> Nothing.</returns>
		public static void AddKey(int keyId, String key)
			{
			if (keys == null)
				{
				// Created on the first AddKey. Clear sets it back to null.
				keys = new Hashtable();
				}
			
			try
				{
				// Hashtable.Add throws for a keyId already present, so a key cannot be replaced
				// without Clear. Both that case and a bad key string surface as NvException 10010.
				keys.Add (keyId, new RsaCrypto(key));
				}
				catch (Exception e)
				{
				throw new NvException ("RsaCrypt.AddKey() failed", e, 10010);
				}
		}
			
			/// <summary>
			/// Encrypt the specified plain text using the RSA public or
			/// RSA private key specified.
			/// </summary>
			/// 
			/// <param name="keyId"> Integer used to identify the key.  </param>
			/// <param name="plainText"> String to be encrypted.  </param>
			///             
			/// <returns> 
			/// Base64 encoded encrypted string.
			/// </returns>
			public static String Encrypt(int keyId, String plainText)
				{
					RsaCrypto entry = getEntry (keyId);
				    return entry.encrypt(plainText);
				}
			/// <summary>
			/// Decrypt the specified base64-endoced cipher text using the 
			/// RSA public or RSA private key specified.
			/// The decrypted text must have been encrypted using a
			/// matching key pair.
			/// </summary>
			/// 
			/// <param name="keyId"> Integer used to identify the key.  </param>
			/// <param name="cipherText"> Base64-encoded
			/// string to be decrypted.  </param>
			///             
			/// <returns> 
			/// Decrypted string.
			/// </returns>
			public static String Decrypt (int keyId, String cipherText)
				{
					RsaCrypto entry = getEntry (keyId);
					return entry.decrypt(cipherText);
				}

			/// <summary>
			/// Sign the specified plain text using the RSA private key.
			/// The signature can be verified using the matching public key.
			/// </summary>
			/// 
			/// <param name="keyId"> Integer used to identify the key.  </param>
			/// <param name="plainText"> String to be signed.  </param>
			///             
			/// <returns> 
			/// Base64-encoded signature string.
			/// </returns>
			public static string Sign(int keyId, String plainText)
				{
					RsaCrypto entry = getEntry (keyId);
				    return entry.sign(plainText);
				}
			/// <summary>
			/// Verify the integrity of the specified plain text using
			/// the specified base64-encoded signature and the matching
			/// RSA public key.  The plain text must have been singed
			/// using the matching RSA private key.
			/// </summary>
			/// 
			/// <param name="keyId"> Integer used to identify the key.  </param>
			/// <param name="plainText"> String whose integrity is to be
			/// verified.  </param>
			/// 
			/// <param name="signature"> Base64-encoded signature.  </param>
			///             
			/// <returns> 
			/// True if the signature is verified.
			/// </returns>
			public static bool VerifySignature (int keyId, string plainText, string signature)
				{
					RsaCrypto entry = getEntry (keyId);
				    return entry.verifySignature(plainText, signature);
				}

			#endregion

			#region private helper methods -----------------------------------------

			/// <summary>
			/// Clear out the hashtable of keys.
			/// </summary>
			/// <returns> Nothing.</returns>
			public static void Clear ()
				{
				if (keys != null)
					{
					keys.Clear ();
					}
				// After this, every Encrypt, Decrypt, Sign or VerifySignature throws NvException
				// 10009 until AddKey runs again.
				keys = null;
				}
		/// <summary>
		/// Determine if the key ID is known, without signaling any errors.
		/// </summary>
		/// <param name="keyId">The key ID to check.</param>
		/// <returns>True if the key is known, false otherwise.</returns>
		public static bool IsKeyDefined (int keyId)
			{
			// Never throws, even before AddKey or after Clear.
			bool retval = false;
			if (keys != null)
				{
				if (keys.ContainsKey (keyId))
					{
					retval = true;
					}
				}
			return retval;
			}
			#endregion static methods --------------------------------------

			#region private data members -------------------------------------------

			RSACryptoServiceProvider rsaProvider;	// RSA key pair in 
					// "serialized" form, typically base64-encoded string
			private static Hashtable keys = null;
			#endregion data members ----------------------------------------
			}
}
