/*
 * Integration tests for the scanner. Some start DLPScanner.exe under mono and read its console
 * output and log files. Others call ScannerRpc in this process and check the progress figures and
 * the rows of the per-task SQLite database. Helpers build sample folders and the shared pattern
 * definitions, poll GetProgress until a condition holds, and query the database with each row's
 * values joined by "|". The static constructor registers remoting client channels, fills
 * ProgramOptions.Instance from an empty command line and starts the scan task executor before any
 * test runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Ipc;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using CommandLine;
using DLPCommon;
using DLPScanner;
using Mono.Data.Sqlite;
using Xunit;

namespace DLP.Tests
{
    /// <summary>
    /// The scanner as the console drives it: the real DLPScanner.exe as a child process for
    /// the RPC server, ScannerRpc in this process for scan tasks. Scanner.Instance is shared, so
    /// these tests run one after another, and apart from the other tests, which time threads.
    /// </summary>
    [CollectionDefinition("Scanner", DisableParallelization = true)]
    public class ScannerCollection { }

    [Collection("Scanner")]
    public class ScannerTests
    {
        static ScannerTests()
        {
            ChannelServices.RegisterChannel(new IpcClientChannel(), false);
            ChannelServices.RegisterChannel(new TcpClientChannel(), false);
            // Parsing an empty argument list leaves every option at its default.
            new CommandLineParser().ParseArguments(new string[0], ProgramOptions.Instance);
            Scanner.Instance.StartScanTaskExecutor();
        }

        /// <summary>
        /// DLPScanner.exe is expected next to the test assembly, in the base directory.
        /// </summary>
        private static readonly string ScannerExe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DLPScanner.exe");

        private static string TempFolder()
        {
            var dir = Path.Combine(Path.GetTempPath(), "dlp-scan-" + Guid.NewGuid());
            Directory.CreateDirectory(dir);
            return dir;
        }

        /// <summary>
        /// a.txt two e-mails and "Test", sub/b.txt (UTF-16) one of each, c.txt neither, d.bin binary,
        /// e.zip an encrypted ZIP entry.
        /// </summary>
        private static string SampleFolder()
        {
            var dir = TempFolder();
            Directory.CreateDirectory(Path.Combine(dir, "sub"));
            // The file is 66 ASCII bytes and holds two e-mail addresses and the keyword "Test"
            // once.
            File.WriteAllText(Path.Combine(dir, "a.txt"), "Contact john.doe@example.com for the Test.\nAnother: jane@corp.org\n");
            // The file is written as UTF-16, so the scanner has to detect the encoding to find its
            // text.
            File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "Test line with mail bob@test.net\n", new System.Text.UnicodeEncoding());
            File.WriteAllText(Path.Combine(dir, "c.txt"), "nothing here\n");
            // The zero bytes make this file binary rather than text.
            File.WriteAllBytes(Path.Combine(dir, "d.bin"), new byte[] { 0, 1, 2, 3, 0xFF, 0, 7, 8 });
            File.WriteAllBytes(Path.Combine(dir, "e.zip"), new byte[] { (byte)'P', (byte)'K', 3, 4, 20, 0, 1, 0, 8, 0 });
            return dir;
        }

        private static string ManyFiles(int count)
        {
            var dir = TempFolder();
            for (int i = 0; i < count; i++)
                File.WriteAllText(Path.Combine(dir, "f" + i + ".txt"), "mail user" + i + "@example.com\n");
            return dir;
        }

        private static List<PatternDefinition> Definitions()
        {
            var email = new PatternDefinition { PatternId = Guid.NewGuid(), Type = PatternDefinition.Types.Regex, Name = "e-mail", Value = @"\w+([-+.]\w+)*@\w+([-.]\w+)*\.\w+", NumMatches = 1 };
            var keyword = new PatternDefinition { PatternId = Guid.NewGuid(), Type = PatternDefinition.Types.Keyword, Name = "keyword", Value = "Test", NumMatches = 1 };
            // Both Exception definitions carry the scanner's category names. Their Name is what
            // appears as the recorded match for an unsupported file.
            var notDocument = new PatternDefinition { PatternId = Guid.NewGuid(), Type = PatternDefinition.Types.Exception, Name = "Unsupported File Type" };
            var password = new PatternDefinition { PatternId = Guid.NewGuid(), Type = PatternDefinition.Types.Exception, Name = "Password protected" };
            // The root uses the fixed RootPatternGuid and lists only the e-mail and keyword
            // patterns as children.
            var root = new PatternDefinition { PatternId = PatternDefinition.RootPatternGuid, Type = PatternDefinition.Types.Root, ChildrenIds = new List<Guid> { email.PatternId, keyword.PatternId } };
            return new List<PatternDefinition> { email, keyword, notDocument, password, root };
        }

        private static ScanProgress WaitUntil(ScannerRpc rpc, ScanId scan, int id, Func<ScanProgress, bool> done)
        {
            var watch = Stopwatch.StartNew();
            ScanProgress progress;
            // The wait polls every 20 ms for up to 60 seconds. It returns the last progress even
            // if the condition never held, so callers assert on the status themselves.
            while (!done(progress = rpc.GetProgress(scan, id)) && watch.ElapsedMilliseconds < 60000)
                Thread.Sleep(20);
            return progress;
        }

        private static List<string> Query(string dbFile, string sql, string patternId = null)
        {
            var rows = new List<string>();
            // The database file name has no folder, so it is resolved against the current
            // directory.
            using (var connection = new SqliteConnection("Data Source=" + dbFile + ";Version=3"))
            {
                connection.Open();
                using (var command = new SqliteCommand(sql, connection))
                {
                    // The @patternId parameter is added to every query, with a null value when
                    // none is given.
                    command.Parameters.AddWithValue("@patternId", patternId);
                    using (var reader = command.ExecuteReader())
                        while (reader.Read())
                        {
                            var values = new object[reader.FieldCount];
                            reader.GetValues(values);
                            rows.Add(string.Join("|", values));
                        }
                }
            }
            return rows;
        }

        /// <summary>Starts DLPScanner.exe under mono; its output, both streams, goes to output.</summary>
        private static Process StartScanner(string arguments, System.Text.StringBuilder output)
        {
            // The exe path is quoted so that a base directory containing spaces still reaches mono
            // as one argument.
            var start = new ProcessStartInfo("mono", "\"" + ScannerExe + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
                RedirectStandardInput = true
            };
            var process = Process.Start(start);
            // Output and error lines arrive on other threads, so every append and every read of
            // output takes a lock on it.
            process.OutputDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (o, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Closing input at once means any console read in the scanner returns immediately
            // instead of blocking.
            process.StandardInput.Close();
            return process;
        }

        /// <summary>Runs a test mode to its end ("Press any key" reads the closed input).</summary>
        private static string RunScanner(string arguments)
        {
            var output = new System.Text.StringBuilder();
            using (var process = StartScanner(arguments, output))
            {
                // After 60 seconds the process is killed. The second WaitForExit, without a
                // timeout, waits for the redirected output to be fully handled before output is
                // read.
                if (!process.WaitForExit(60000)) process.Kill();
                process.WaitForExit();
                lock (output) return output.ToString();
            }
        }

        [Fact]
        public void RpcServerAnswersPingOverIpcAndTcpAndQuitEndsIt()
        {
            // Binding port 0 makes the system choose a free port. The listener is stopped again so
            // the scanner can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            var output = new System.Text.StringBuilder();
            using (var process = StartScanner("--port " + port, output))
            {
                try
                {
                    var watch = Stopwatch.StartNew();
                    Func<bool> ready = () => { lock (output) return output.ToString().Contains("IPC Listening on"); };
                    // The loop waits for the "IPC Listening on" line, for the process to exit, or
                    // for 60 seconds, whichever comes first.
                    while (!ready() && !process.HasExited && watch.ElapsedMilliseconds < 60000)
                        Thread.Sleep(100);
                    Assert.True(ready(), "the scanner did not open its channels: " + output);
                    // The same port number serves as the IPC port name in the ipc URL and as the
                    // TCP port in the tcp URL.
                    var ipc = (IScannerRpc)Activator.GetObject(typeof(IScannerRpc), "ipc://localhost:" + port + "/ScannerRpc");
                    var tcp = (IScannerRpc)Activator.GetObject(typeof(IScannerRpc), "tcp://127.0.0.1:" + port + "/ScannerRpc");
                    Assert.True(ipc.Ping());
                    Assert.True(tcp.Ping());
                    // A Quit sent over IPC is expected to end the process within 30 seconds.
                    ipc.Quit();
                    Assert.True(process.WaitForExit(30000), "Quit did not end the scanner");
                }
                finally
                {
                    // Any scanner still running is killed so that it does not outlive the test.
                    if (!process.HasExited) process.Kill();
                }
            }
        }

        [Fact]
        public void TraverseTestCountsFilesAndFolders()
        {
            var folder = SampleFolder();
            var missing = Path.Combine(folder, "missing");
            // A missing path is passed alongside the real folder, and the scanner reports it.
            string output = RunScanner("--mode traversetest --pathlist " + folder + " " + missing);

            // The 5 files are a.txt, b.txt, c.txt, d.bin and e.zip; the 2 directories are the
            // folder itself and sub.
            Assert.Contains("traversed 5 files, 2 directories", output);
            Assert.Contains("Path does not exist", output);
            // Test modes write their log into the base directory.
            string log = File.ReadAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "traversetest.log"));
            Assert.Contains("Traversing path " + folder + Environment.NewLine + "Traversing took ", log);
        }

        [Fact]
        public void IsysTestWritesTheChunkSizesOfEachFile()
        {
            var folder = SampleFolder();
            string output = RunScanner("--mode isystest --pathlist " + folder);

            Assert.Contains("file " + Path.Combine(folder, "sub", "b.txt") + " has been processed by welroBex in ", output);
            var lines = File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "isystest.txt"));
            Func<string, int, string> after = (name, k) =>
            {
                // The lambda returns the line k places after a file's "Processing file" line, or
                // an empty string when that lies past the end.
                int i = Array.IndexOf(lines, "Processing file " + Path.Combine(folder, name)) + k;
                return i < lines.Length ? lines[i] : "";
            };
            Assert.Equal("Got chunk, 66 bytes in length", after("a.txt", 2));
            // On disk b.txt is UTF-16, but its chunk is 33 bytes, the length of its text at one
            // byte per character.
            Assert.Equal("Got chunk, 33 bytes in length", after(Path.Combine("sub", "b.txt"), 2));
            Assert.Contains("Processing file " + Path.Combine(folder, "d.bin"), lines);
            // Neither the binary file nor the ZIP file is expected to yield a chunk.
            Assert.NotEqual("--- begin chunk ---", after("d.bin", 1));
            Assert.NotEqual("--- begin chunk ---", after("e.zip", 1));
        }

        [Fact]
        public void ScanOfAFolderRecordsEachMatchWithItsFileAndFolder()
        {
            var rpc = new ScannerRpc();
            var scan = new ScanId(Guid.NewGuid(), "rpc-test");
            var definitions = Definitions();
            var folder = SampleFolder();
            var response = rpc.StartScanning(scan, folder + Path.DirectorySeparatorChar, definitions, null, null, null);
            Assert.Equal(Errors.NoError, response.Error);

            var progress = WaitUntil(rpc, scan, response.ScanTaskId, p => p.Status == ScanStatus.Completed);
            Assert.Equal(ScanStatus.Completed, progress.Status);
            Assert.Equal(5, progress.ProcessedObjects);
            // The match count of 5 is the three e-mail addresses plus two keyword hits. The three
            // exception rows in Secrets are not counted in it.
            Assert.Equal(5, progress.MatchesCount);
            Assert.Equal(5, progress.TotalFiles);
            Assert.True(progress.TotalFilesCounted);

            string db = "rpc-test-" + response.ScanTaskId;
            string email = definitions[0].PatternId.ToString(), keyword = definitions[1].PatternId.ToString();
            var secrets = Query(db, "SELECT d.Path, f.Name, s.PatternId, s.Match FROM Secrets s JOIN Files f ON f.FileId = s.FileId " +
                                    "JOIN Folders d ON d.FolderId = s.FolderId ORDER BY f.Name, s.SecretId");
            // The scanned folder's own path is empty and its subfolder is "sub". The
            // unsupported-type rows record the definition name, and the password row records the
            // file's full path.
            Assert.Equal(new[]
            {
                "|a.txt|" + email + "|john.doe@example.com", "|a.txt|" + email + "|jane@corp.org", "|a.txt|" + keyword + "|Test",
                "sub|b.txt|" + email + "|bob@test.net", "sub|b.txt|" + keyword + "|Test",
                "|d.bin|" + definitions[2].PatternId + "|Unsupported File Type",
                "|e.zip|" + definitions[3].PatternId + "|" + Path.Combine(folder, "e.zip"), "|e.zip|" + definitions[2].PatternId + "|Unsupported File Type"
            }, secrets);
            // SecretStats keeps one row per file and pattern, with that file's hit count.
            Assert.Equal(new[] { "a.txt|" + email + "|2", "b.txt|" + email + "|1" },
                Query(db, "SELECT f.Name, t.PatternId, t.HitsCount FROM SecretStats t JOIN Files f ON f.FileId = t.FileId WHERE t.PatternId = @patternId ORDER BY f.Name", email));
            // TotalHitsCount1 = 3 counts the hits in files with at least 1 (2 + 1), and
            // TotalHitsCount2 = 2 those in files with at least 2, which is only a.txt. The file
            // counts for the same two thresholds are 2 and 1.
            Assert.Equal(new[] { "3|2|2|1" }, Query(db, "SELECT TotalHitsCount1, TotalHitsCount2, TotalFilesCount1, TotalFilesCount2 FROM Stats WHERE PatternId = @patternId", email));
            // FoldersCount is 2 and FilesCount is 5, and 2 files have at least one hit.
            Assert.Equal(new[] { "2|5|2|2" }, Query(db, "SELECT FoldersCount, FilesCount, FilesWithHits1, TotalFilesCount1 FROM Resources"));
        }

        [Fact]
        public void ScanOfAMissingPathEndsWithAnError()
        {
            var rpc = new ScannerRpc();
            var scan = new ScanId(Guid.NewGuid(), "rpc-missing");
            var response = rpc.StartScanning(scan, Path.Combine(TempFolder(), "missing"), Definitions(), null, null, null);

            var progress = WaitUntil(rpc, scan, response.ScanTaskId, p => p.Status == ScanStatus.Error);
            Assert.Equal(ScanStatus.Error, progress.Status);
            // A missing path is expected to end the task with AccessDenied.
            Assert.Equal(Errors.AccessDenied, progress.Error);
            // An unknown task id gives a progress with 0 processed objects rather than throwing.
            Assert.Equal(0, rpc.GetProgress(scan, response.ScanTaskId + 1000).ProcessedObjects);
        }
    
        [Fact]
        public void PauseHoldsARunningTaskAndResumeCompletesIt()
        {
            var rpc = new ScannerRpc();
            var scan = new ScanId(Guid.NewGuid(), "rpc-pause");
            // With 3000 files the task is still running when the pause arrives.
            int id = rpc.StartScanning(scan, ManyFiles(3000), Definitions(), null, null, null).ScanTaskId;
            WaitUntil(rpc, scan, id, p => p.ProcessedObjects > 0);

            rpc.PauseScanning(scan, id);
            // The 300 ms pause lets any file already being processed finish before the snapshot,
            // so the two later readings must agree.
            Thread.Sleep(300);
            var paused = rpc.GetProgress(scan, id);
            Thread.Sleep(500);
            var later = rpc.GetProgress(scan, id);
            Assert.Equal(ScanStatus.Paused, later.Status);
            Assert.Equal(paused.ProcessedObjects, later.ProcessedObjects);
            Assert.Equal(paused.TotalFiles, later.TotalFiles);
            Assert.True(later.ProcessedObjects < 3000);

            rpc.ResumeScanning(scan, id);
            var done = WaitUntil(rpc, scan, id, p => p.Status == ScanStatus.Completed);
            Assert.Equal(ScanStatus.Completed, done.Status);
            Assert.Equal(3000, done.ProcessedObjects);
        }

        [Fact]
        public void StopEndsTheRunningTaskAndItsScansQueueWhileOtherTasksWaitForTheSlot()
        {
            var rpc = new ScannerRpc();
            var big = ManyFiles(3000);
            var stopped = new ScanId(Guid.NewGuid(), "rpc-stop");
            var other = new ScanId(Guid.NewGuid(), "rpc-queued");
            // With only one task allowed, the other tasks have to queue. The limit is set back to
            // 5 in finally.
            Scanner.Instance.ScanTaskExecutor.TotalTasksAllowed = 1;
            try
            {
                int running = rpc.StartScanning(stopped, big, Definitions(), null, null, null).ScanTaskId;
                int waiting = rpc.StartScanning(other, SampleFolder(), Definitions(), null, null, null).ScanTaskId;
                // A second task for the same scan queues behind the running one.
                int sameScan = rpc.StartScanning(stopped, big, Definitions(), null, null, null).ScanTaskId;
                WaitUntil(rpc, stopped, running, p => p.ProcessedObjects > 0);
                Assert.True(rpc.GetProgress(other, waiting).IsQueued);
                Assert.True(rpc.GetProgress(stopped, sameScan).IsQueued);

                rpc.StopScanning(stopped, running);
                var progress = rpc.GetProgress(stopped, running);
                Assert.Equal(ScanStatus.Stopped, progress.Status);
                Assert.True(progress.ProcessedObjects < 3000);
                // Stopping the running task also takes the queued task of the same scan out of the
                // queue, so it never processes anything.
                Assert.False(rpc.GetProgress(stopped, sameScan).IsQueued);
                long files = long.Parse(Query("rpc-stop-" + running, "SELECT count(*) FROM Files")[0]);
                // The database holds at least one file row and at most one more than the processed
                // count, since the file being processed when the stop came may already be written.
                Assert.InRange(files, Math.Max(1, progress.ProcessedObjects), progress.ProcessedObjects + 1);

                // The other scan's task gets the freed slot and runs to completion.
                Assert.Equal(ScanStatus.Completed, WaitUntil(rpc, other, waiting, p => p.Status == ScanStatus.Completed).Status);
                Assert.Equal(0, rpc.GetProgress(stopped, sameScan).ProcessedObjects);
            }
            finally
            {
                Scanner.Instance.ScanTaskExecutor.TotalTasksAllowed = 5;
            }
        }
    }
}
