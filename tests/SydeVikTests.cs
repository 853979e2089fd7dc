/*
 * Tests the SydeVikUtil command-line tool by calling its Main with argument arrays and checking
 * what it writes to the console or to disk. Run captures console output, and the tests cover
 * string and file round trips, agreement with the AesCrypto copies, and usage and error output.
 */
extern alias mvutil;
using System;
using System.IO;
using System.Text.RegularExpressions;
using DLPCommon._3dparty.Mitevex;
using MiteVex.Common.Tools.Encryption;
using Xunit;

namespace DLP.Tests
{
    public class SydeVikTests
    {
        static readonly object consoleLock = new object();

        static string Run(params string[] args)
        {
            // Console.Out is shared by the whole process, so the lock keeps concurrent Run calls
            // from swapping or mixing their captured output.
            lock (consoleLock)
            {
                TextWriter old = Console.Out;
                var sw = new StringWriter();
                Console.SetOut(sw);
                // The finally block restores the previous writer even when Main throws.
                try { SydeVikUtil.Main(args); }
                finally { Console.SetOut(old); }
                return sw.ToString();
            }
        }

        [Fact]
        public void StringsRoundTripAndTheScannersAesCryptoReadsThem()
        {
            // Multiline lets ^ and $ match on each output line, so only a whole line shaped like
            // "1;" plus non-space text is taken as the cipher.
            string cipher = Regex.Match(Run("estring", "s3cret pw"), @"^1;\S+$", RegexOptions.Multiline).Value;
            Assert.NotEmpty(cipher);
            Assert.Equal("s3cret pw" + Environment.NewLine, Run("dstring", cipher));

            // DLPCommon's copy (the scanner's --dbkey, the console's password) holds the same key material.
            AesCryptoInit.InitAc();
            Assert.Equal("s3cret pw", global::MiteVex.Common.Util.AesCrypto.Decrypt(cipher));
            // The test adds the "2;" prefix to the output of Encrypt(2, ...), which checks that
            // key 2 agrees between the aliased copy and the global copy.
            Assert.Equal("k2", global::MiteVex.Common.Util.AesCrypto.Decrypt("2;" + mvutil::MiteVex.Common.Util.AesCrypto.Encrypt(2, "k2")));
        }

        [Fact]
        public void FilesRoundTrip()
        {
            string dir = Path.Combine(Path.GetTempPath(), "sydevik-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            // The text has a non-ASCII character and bare \n endings, so a change in encoding or
            // line endings fails the comparison.
            File.WriteAllText(Path.Combine(dir, "a.txt"), "line one\nzwei \u00fc\n");
            Run("efile", Path.Combine(dir, "a.txt"), Path.Combine(dir, "a.enc"));
            Assert.StartsWith("1;", File.ReadAllText(Path.Combine(dir, "a.enc")));
            Run("dfile", Path.Combine(dir, "a.enc"), Path.Combine(dir, "b.txt"));
            Assert.Equal("line one\nzwei \u00fc\n", File.ReadAllText(Path.Combine(dir, "b.txt")));
            // The directory is removed only when every assertion before it passes.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void MissingOperandPrintsUsageAndNonCipherIsReported()
        {
            Assert.StartsWith("usage:", Run("efile", "in.txt"));
            Assert.StartsWith("usage:", Run("dstring"));
            Assert.StartsWith("System.FormatException", Run("dstring", "not a cipher"));
            // The output starts with the exception type and then its message, which shows that
            // Main prints the error rather than letting it escape.
            Assert.StartsWith("System.ArgumentException" + Environment.NewLine + "bad format", Run("dstring", "1;a;b"));
        }
    }
}
