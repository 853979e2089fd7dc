/*
 * Runs a real scan of a temporary folder through ScannerRpc, then reads the task database with the
 * console's ScanResults. It checks hit totals per threshold and the listed matches. The console's
 * PatternDefinition objects are converted with ToScannerPatternDefinition before the scan. The
 * static constructor forces ScannerTests' static setup, so the channels, options and task executor
 * exist even when this class runs first.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using DLPCommon;
using DLPConsoleWPF.Core;
using DLPScanner;
using Xunit;

namespace DLP.Tests
{
    /// <summary>
    /// The console's reading of a task database (ScanResults, behind the scan summary and details)
    /// from a real scan: the scanner's own ScannerRpc scans a folder with the patterns as the
    /// console sends them, a summary and its child.
    /// </summary>
    [Collection("Scanner")]
    public class ScanResultsTests
    {
        static ScanResultsTests()
        {
            RuntimeHelpers.RunClassConstructor(typeof(ScannerTests).TypeHandle);
        }

        [Fact]
        public void SummaryFiguresAndMatchesComeFromTheTaskDatabase()
        {
            var folder = Path.Combine(Path.GetTempPath(), "dlp-results-" + Guid.NewGuid());
            Directory.CreateDirectory(Path.Combine(folder, "sub"));
            File.WriteAllText(Path.Combine(folder, "a.txt"), "a@x.com b@x.com\nc@x.com\n");
            File.WriteAllText(Path.Combine(folder, "sub", "b.txt"), "only d@x.com here\n");
            File.WriteAllText(Path.Combine(folder, "c.txt"), "nothing\n");
            var email = new DLPConsoleWPF.Core.PatternDefinition(DLPConsoleWPF.Core.PatternDefinition.Types.Regexp, "e-mail") { Expr = @"\w+@\w+\.\w+" };
            var personal = new DLPConsoleWPF.Core.PatternDefinition(DLPConsoleWPF.Core.PatternDefinition.Types.Summary, "Personal data");
            personal.AddChild(email);

            var rpc = new ScannerRpc();
            var scan = new ScanId(Guid.NewGuid(), "results-test");
            var response = rpc.StartScanning(scan, folder + Path.DirectorySeparatorChar,
                new List<DLPConsoleWPF.Core.PatternDefinition> { personal, email }.ConvertAll(p => p.ToScannerPatternDefinition()), null, null, null);
            var watch = Stopwatch.StartNew();
            // The loop polls every 20 ms for up to 60 seconds.
            while (rpc.GetProgress(scan, response.ScanTaskId).Status != ScanStatus.Completed && watch.ElapsedMilliseconds < 60000)
                Thread.Sleep(20);
            // The database is named after the scan name and the task id, with no folder.
            string db = "results-test-" + response.ScanTaskId;
            try
            {
                // Hits in the files with at least 1, 2 and 5 of them: a.txt has 3, b.txt 1.
                Assert.Equal(4, ScanResults.ReadHits(db, 1)[personal.Id]);
                Assert.Equal(3, ScanResults.ReadHits(db, 2)[personal.Id]);
                Assert.Equal(0, ScanResults.ReadHits(db, 5)[personal.Id]);
                // Thresholds are fixed values rather than any count, so 3 is expected to throw.
                Assert.Throws<ArgumentOutOfRangeException>(() => ScanResults.ReadHits(db, 3));

                var matches = ScanResults.ReadMatches(db, new[] { personal.Id });
                // Matches are listed with paths relative to the scanned folder, using a backslash
                // for sub.
                Assert.Equal(new[] { "a.txt a@x.com", "a.txt b@x.com", "a.txt c@x.com", "sub\\b.txt d@x.com" },
                    matches.Select(m => m.Path + " " + m.Match).ToArray());
                // The hits are recorded under the summary, not under its child pattern, so asking
                // for the e-mail pattern gives none.
                Assert.Empty(ScanResults.ReadMatches(db, new[] { email.Id }));
            }
            finally
            {
                File.Delete(db);
                Directory.Delete(folder, true);
            }
        }
    }
}
