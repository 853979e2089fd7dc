/*
 * Command-line tool that encrypts or decrypts whole text files or single strings with AesCrypto,
 * picking the operation from the first argument. Main runs EDirPerpetratorFilterConfig.InitAc
 * first, checks the argument count, then hands off to one helper. The encrypt paths always use key
 * 1 and write a "1;" key-ID prefix ahead of the ciphertext. The decrypt paths pass their whole
 * input, prefix included, to Decrypt.
 */
using System;

using System.Text;
using System.IO;
using MiteVex.GarlaTro.Messages;

namespace MiteVex.Common.Tools.Encryption
{
	public class SydeVikUtil
	{
		public SydeVikUtil()
		{

		}

		private const string kEncryptFile = "efile";
		private const string kDecryptFile = "dfile";
		private const string kEncryptString = "estring";
		private const string kEncryptString2File = "estring2file";
		private const string kDecryptString = "dstring";
		/// <summary>
		/// Separates the key ID from the ciphertext, so output looks like "1;" followed by the
		/// ciphertext.
		/// </summary>
		private const char	 kKeyIdDelim = ';';

		private static void usage ()
		{
			Console.WriteLine ("usage:");
			Console.WriteLine ("  SydeVik efile <in file> <out file>");
			Console.WriteLine ("  SydeVik dfile <in file> <out file>");
			Console.WriteLine ("  SydeVik estring <string>");
			Console.WriteLine ("  SydeVik dstring <string>");
			Console.WriteLine ("  SydeVik estring2file <string> <out file>");
			Console.WriteLine ();
			Console.WriteLine ("  * To encrypt strings with spaces, enclose them in double quotes (\").");
			Console.WriteLine ("  * When decrypting, the key ID defaults to 1 if not specified.");
			Console.WriteLine ("  * When encrypting, Do not copy the key ID (the part up to the semicolon (;))");
			Console.WriteLine ("    if pasting the result into the database.");
			Console.WriteLine ("  * File encryption/decryption is done in memory. If very large files must be");
			Console.WriteLine ("    processed, the tool will have to be enhanced.");
		}

		/// <summary>
		/// The whole input is read into memory as UTF-8, and FileMode.Create overwrites any
		/// existing output file.
		/// </summary>
		private static void encryptFile (string inFile, string outFile)
		{
			string plainText = File.ReadAllText (inFile, System.Text.Encoding.UTF8);
			
			using (StreamWriter writer = new StreamWriter (new FileStream (outFile, FileMode.Create, FileAccess.Write),
				System.Text.Encoding.UTF8))
			{
				// The prefix is written before the ciphertext so that the saved file can be passed
				// unchanged to decryptFile.
				writer.Write ("1" + kKeyIdDelim);
				writer.Write (MiteVex.Common.Util.AesCrypto.Encrypt (1, plainText));
			}
		}

		private static void decryptFile (string inFile, string outFile)
		{
			string cipherTextWithKeyId = File.ReadAllText (inFile, System.Text.Encoding.UTF8);
			// This overload of File.WriteAllText writes UTF-8 without a byte-order mark.
			File.WriteAllText(outFile, MiteVex.Common.Util.AesCrypto.Decrypt (cipherTextWithKeyId));
		}

		private static void encryptString(string plainText)
		{
			// The warning goes to the console together with the result, so a copied result must
			// skip both lines' extra text.
			Console.WriteLine ("Do not copy the key ID and the semicolon if pasting into the database");
			Console.Write ("1" + kKeyIdDelim);
			Console.WriteLine (MiteVex.Common.Util.AesCrypto.Encrypt (1, plainText));
		}

		private static void encryptString2File(string plainText, string outFile)
		{
			using (StreamWriter writer = new StreamWriter (new FileStream (outFile, FileMode.Create, FileAccess.Write),
				System.Text.Encoding.UTF8))
			{
				writer.Write ("1" + kKeyIdDelim);
				writer.Write (MiteVex.Common.Util.AesCrypto.Encrypt (1, plainText));
			}
		}

		private static void decryptString(string cipherText)
		{
			Console.WriteLine (MiteVex.Common.Util.AesCrypto.Decrypt (cipherText));
		}

		public static void Main(string[] args)
		{
			try
			{
				// This runs before any argument check, so it also runs when only the usage text is
				// printed.
				EDirPerpetratorFilterConfig.InitAc ();
				// Every command needs at least one value after its name; for example, "estring"
				// alone gives Length 1 and prints usage.
				if (args.Length < 2)
				{
					usage ();
					return;
				}

				switch (args[0])
				{
					case kEncryptFile:
						// The file commands also need an output path; if it is missing, usage is
						// printed and the switch ends without doing any work.
						if (args.Length < 3)
						{
							usage ();
							break;
						}

						encryptFile (args[1], args[2]);
						break;
					case kDecryptFile:
						if (args.Length < 3)
						{
							usage ();
							break;
						}

						decryptFile (args[1], args[2]);
						break;
					case kEncryptString:
						encryptString (args[1]);
						break;
					case kDecryptString:
						decryptString (args[1]);
						break;
					case kEncryptString2File:
						if (args.Length < 3)
						{
							usage ();
							break;
						}

						encryptString2File (args[1], args[2]);
						break;
					default:
						usage ();
						break;
				}
			}
			catch (Exception x)
			{
				// Failures from init, file I/O or crypto are printed here, and Main then returns
				// normally, so the process exits with code 0.
				Console.WriteLine (x.GetType ().ToString ());
				Console.WriteLine (x.Message);
				Console.WriteLine (x.StackTrace);
				return;
			}
		}
	}
}
