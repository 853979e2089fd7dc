/*
 * Unit tests for the shared MiteVex utility and message types. Each test builds its input in place
 * and asserts on the results. They cover a PelsaVel value round-tripped through XML and refused
 * when malformed, AES and RSA key registration, and the limited queue's suspend and resume
 * notices. They also cover lookup-cache eviction, the folder-backed NvQueue, the retry manager's
 * loop, string helpers, exception severities by code, and ResX lookup. The mvutil extern alias
 * picks the assembly the Util types come from, and the Util and RetryResult aliases shorten
 * references into it.
 */
extern alias mvutil;
using System;
using System.IO;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using MiteVex.Common.Exceptions;
using MiteVex.Common.Messages;
using MiteVex.Common.Resources;
using Xunit;
using Util = mvutil::MiteVex.Common.Util;
using RetryResult = mvutil::MiteVex.Common.Util.Enumerations.RetryManagerOperationResult;

namespace DLP.Tests
{
    public class MiteVexTests
    {
        [Fact]
        public void PelsaVelRoundTripsThroughXml()
        {
            var pv = new PelsaVel();
            // The null entry is checked below with ContainsKey, because its value is null; a key
            // that maps to null must still survive the round trip.
            var inner = new PelsaVelDict { ["n"] = 5L, ["none"] = null };
            // The array mixes a string, a nested dictionary and an Instant, so every element kind
            // has to be written and restored in its position.
            var arr = new PelsaVelArray { "a", inner, new Instant(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc)) };
            // The string holds <, & and >, so ToXml must escape them and Parse unescape them for
            // the equality below to hold.
            pv.Data["i"] = 42; pv.Data["s"] = "x <&> y"; pv.Data["b"] = true; pv.Data["arr"] = arr;
            // The value 7u is a uint and the 5L above is a long, and the asserts compare against
            // those exact types, so the XML has to keep each numeric type as well as the value.
            pv.Metadata["d"] = new PelsaVelDict { ["u"] = 7u };

            var back = PelsaVel.Parse(pv.ToXml());

            Assert.Equal(42, back.Data["i"]);
            Assert.Equal("x <&> y", back.Data["s"]);
            Assert.Equal(true, back.Data["b"]);
            // Nested values come back typed as object, so they are cast to PelsaVelDict or
            // PelsaVelArray before indexing.
            Assert.Equal(7u, ((PelsaVelDict)back.Metadata["d"])["u"]);
            var barr = (PelsaVelArray)back.Data["arr"];
            Assert.Equal("a", barr[0]);
            Assert.Equal(5L, ((PelsaVelDict)barr[1])["n"]);
            Assert.True(((PelsaVelDict)barr[1]).ContainsKey("none"));
            // The Instant must come back as the same UTC DateTime, to the second.
            Assert.Equal(new DateTime(2024, 5, 6, 7, 8, 9, DateTimeKind.Utc), ((Instant)barr[2]).Value);
        }

        /// <summary>
        /// The first input stops before its closing tags, the second uses a short value element,
        /// and the third has a bool whose text is not a boolean.
        /// </summary>
        [Theory]
        [InlineData("<pelsavel><metadata></metadata><body>")]
        [InlineData("<pelsavel><metadata></metadata><body><entry><name>x</name><value><short>1</short></value></entry></body></pelsavel>")]
        [InlineData("<pelsavel><metadata></metadata><body><entry><name>x</name><value><bool>maybe</bool></value></entry></body></pelsavel>")]
        public void TryParseRefusesBadXml(string xml)
        {
            // TryParse is expected to give a PelsaVel with empty Data for each bad input rather
            // than throw.
            Assert.Empty(PelsaVel.TryParse(xml).Data);
            // Only the bad-boolean input is also run through Parse, which is expected to throw
            // NvException with kPelsaVelParseError.
            if (xml.Contains("maybe"))
                Assert.Equal(NvExceptionCodes.kPelsaVelParseError, Assert.Throws<NvException>(() => PelsaVel.Parse(xml)).Code);
        }

        [Fact]
        public void AesCryptoRoundTripsWithAnAddedKey()
        {
            // The key and IV are 32 bytes each from fixed seeds, so every run uses the same bytes.
            var key = new byte[32]; var iv = new byte[32];
            new Random(7).NextBytes(key); new Random(8).NextBytes(iv);
            // The key is registered under id 7. Encrypt takes that id, while the one-argument
            // Decrypt reads the id from a prefix ending in a semicolon, as in "7;" + cipher.
            Util.AesCrypto.AddKey(7, key, iv);
            string cipher = Util.AesCrypto.Encrypt(7, "geheim");
            Assert.NotEqual("geheim", cipher);
            Assert.Equal("geheim", Util.AesCrypto.Decrypt("7;" + cipher));
            // Id 77 was never added, so the two-argument Decrypt is expected to throw
            // ArgumentException.
            Assert.Throws<ArgumentException>(() => Util.AesCrypto.Decrypt(77, cipher));
        }

        [Fact]
        public void RsaCryptoEncryptsWithThePublicKey()
        {
            using (var rsa = new RSACryptoServiceProvider(1024))
            {
                // ToXmlString(false) exports only the public parameters and ToXmlString(true) the
                // private ones too, so id 71 can only encrypt and id 72 can also decrypt.
                Util.RsaCrypto.AddKey(71, rsa.ToXmlString(false));
                Util.RsaCrypto.AddKey(72, rsa.ToXmlString(true));
            }
            string cipher = Util.RsaCrypto.Encrypt(71, "pass phrase");
            // A 1024-bit key gives 1024 / 8 = 128 bytes of ciphertext, whatever the length of the
            // plaintext.
            Assert.Equal(128, Convert.FromBase64String(cipher).Length);
            Assert.Equal("pass phrase", Util.RsaCrypto.Decrypt(72, cipher));
            // Decrypting with the public-only key is expected to return an empty string, not
            // throw.
            Assert.Equal(string.Empty, Util.RsaCrypto.Decrypt(71, cipher));
        }

        [Fact]
        public void LimitedQueueSuspendsAtUpperAndResumesAtRestartLimit()
        {
            var seen = new StringBuilder();
            // The upper limit is 2 and the restart limit 0. The callback appends each notice type
            // and its count, so the whole sequence of notices is checked as one string.
            var q = new Util.LimitedQueue<int>(2, 0, (t, up, restart, n) => seen.Append(t).Append(n).Append(' '));
            Assert.True(q.Enqueue(1) && q.Enqueue(2));
            // At the upper limit of 2, the third item is refused and the suspended notice fires
            // with count 2.
            Assert.False(q.Enqueue(3));
            q.Dequeue();
            // After one dequeue the count is 1, still above the restart limit of 0, so queuing
            // stays suspended and no second notice fires.
            Assert.False(q.Enqueue(4));
            q.Dequeue();
            // The second dequeue takes the count to 0, the restart limit, so queuing has resumed,
            // with the notice reporting 0, and 5 is accepted.
            Assert.True(q.Enqueue(5));
            Assert.Equal("kQueuingSuspended2 kQueuingResumed0 ", seen.ToString());
        }

        [Fact]
        public void LookupCacheEvictsLeastRecentlyUsed()
        {
            var cache = new Util.LookupCache<string, string>(2);
            string v; int err;
            cache.Insert("a", "1"); cache.Insert("b", "2");
            // Looking up "a" makes it the most recently used entry, which leaves "b" as the one to
            // evict.
            Assert.True(cache.LookUp("a", out v, out err));
            // A third insert into a cache of capacity 2 evicts "b".
            cache.Insert("c", "3");
            Assert.False(cache.LookUp("b", out v, out err));
            // A miss reports err -1 and a hit reports 0.
            Assert.Equal(-1, err);
            Assert.True(cache.LookUp("a", out v, out err) && v == "1" && err == 0);
        }

        [Fact]
        public void NvQueueGetsInPutOrderFromItsFolder()
        {
            string dir = Path.Combine(Path.GetTempPath(), "nvq-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            var q = new Util.NvQueue(dir, 1000000);
            // A string and an int are queued so the test can check that each comes back with its
            // own type.
            q.Put("one"); q.Put(2);
            object o;
            // Get returns 0 on success and hands the item out through its out parameter.
            Assert.Equal(0, q.Get(out o)); Assert.Equal("one", o);
            // A new NvQueue on the same folder gets the second item, so queued items persist in
            // the folder's files, queueA.dat among them.
            Assert.Equal(0, new Util.NvQueue(dir, 1000000).Get(out o)); Assert.Equal(2, o);
            Assert.True(File.Exists(Path.Combine(dir, "queueA.dat")));
            Directory.Delete(dir, true);
        }

        [Fact]
        public void RetryManagerRetriesUntilSuccess()
        {
            int tries = 0;
            var done = new ManualResetEvent(false);
            using (var rm = new Util.RetryManager { MinimumRetryInterval = 20 })
            {
                rm.InitialRetryManagerDelegate = () =>
                {
                    // The delegate fails on its first two calls and succeeds on the third, which
                    // also sets the event.
                    if (++tries < 3) return RetryResult.kFailure;
                    done.Set();
                    return RetryResult.kSuccess;
                };
                rm.Initialize();
                rm.Start();
                Assert.True(done.WaitOne(5000));
                // After success the state is expected to stay kRunning while the try count stays
                // put over a further 500 ms, so the delegate is not called again once it has
                // succeeded.
                Thread.Sleep(500);
                Assert.Equal(mvutil::MiteVex.Common.Util.Enumerations.RetryManagerState.kRunning, rm.State);
                int afterSuccess = tries;
                Thread.Sleep(500);
                Assert.Equal(afterSuccess, tries);
            }
            Assert.True(tries >= 3);
        }

        [Fact]
        public void StringUtilDoesWhatItsCodeSays()
        {
            Assert.Equal("ab", Util.StringUtil.Left("abc", 2));
            Assert.Equal("abc", Util.StringUtil.Right("abc", 9));
            // A bare \n becomes \r\n, but an existing \r\n is not doubled.
            Assert.Equal("a\r\nb\r\n", Util.StringUtil.InsertCarriageReturns("a\nb\r\n"));
            Assert.Equal("&lt;&apos;&amp;", Util.StringUtil.EscapeXmlString("<'&"));
            // BytesFromHex accepts either letter case and spaces between digits, while
            // HexFromBytes writes lower case: "0A f F" gives the bytes 0x0A and 0xFF, written back
            // as "0aff".
            Assert.Equal("0aff", Util.StringUtil.HexFromBytes(Util.StringUtil.BytesFromHex("0A f F")));
            // Three hex digits are an odd count and cannot make whole bytes, so BytesFromHex is
            // expected to throw ArgumentException.
            Assert.Throws<ArgumentException>(() => Util.StringUtil.BytesFromHex("abc"));
        }

        [Theory]
        [InlineData(1, NvExceptionSeverity.kFatal)]
        [InlineData(NvExceptionCodes.kNvArgument, NvExceptionSeverity.kError)]
        [InlineData(NvExceptionCodes.kValidationFailed, NvExceptionSeverity.kWarning)]
        [InlineData(30001, NvExceptionSeverity.kInformational)]
        [InlineData(40001, NvExceptionSeverity.kDebug)]
        [InlineData(NvExceptionCodes.kError, NvExceptionSeverity.kInvalid)]
        public void NvExceptionCodesGiveTheirSeverity(int code, NvExceptionSeverity severity)
        {
            // Each row pairs a code with the severity NvException is expected to derive from it;
            // kError itself maps to kInvalid.
            Assert.Equal(severity, new NvException("x", code).Severity);
        }

        [Fact]
        public void ResXStringsComeFromTheFileAndFallBackToTheKey()
        {
            // Title carries xml:space="preserve" and Raw does not. Only Title's value is expected
            // to be loaded, so GetString("Raw") falls back to its key, and "TITLE" finding Title
            // shows names match regardless of case.
            string resx = "<root><data name=\"Title\" xml:space=\"preserve\"><value>Titel</value></data><data name=\"Raw\"><value>skipped</value></data></root>";
            var set = new NvResXStringResourceSet(new MemoryStream(Encoding.UTF8.GetBytes(resx)));
            Assert.Equal("Titel", set.GetString("TITLE"));
            Assert.Equal("Raw", set.GetString("Raw"));
            Assert.Equal("Missing", set.GetString("Missing"));
        }
    }
}
