/*
 * Starts the scanner executable as a local process on a free loopback port and lets a
 * ScannerControlTask watch it. It then sends a scan of a temporary folder over RPC and waits for
 * two things: the watcher's polls must report the task ended, and the control task must report the
 * scanner gone. Two ManualResetEvents carry those moments from the control task's callbacks to the
 * test thread. Location and ScannerPortInNetworkMode must be set before StartProcess, and the
 * scanner must answer CheckRpc before the control task starts and the scan is sent.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using DLPCommon;
using DLPConsoleWPF.Core;
using DLPController.Common.Scanning;
using Xunit;
using ConsoleScanner = DLPConsoleWPF.Core.Scanning.DLPScanner;

namespace DLP.Tests
{
    /// <summary>
    /// The console's scanner control against the real DLPScanner.exe. Host (and so ScanCommand and
    /// ScanTaskManager.StartScan) can't load under Mono, whose libraries have no WPF: the test takes
    /// the chain from DLPScanner.StartProcess on, as ScanCommand drives it.
    /// </summary>
    [Collection("Scanner")]
    public class ConsoleScannerControlTests
    {
        /// <summary>
        /// RunClassConstructor runs ScannerTests' static constructor only if it has not run yet, so
        /// the channels exist whichever test class xunit starts first.
        /// </summary>
        static ConsoleScannerControlTests()
        {
            // The scanner tests register the remoting client channels once for the process.
            RuntimeHelpers.RunClassConstructor(typeof(ScannerTests).TypeHandle);
        }

        /// <summary>A target without a share: the watcher needs only its task id.</summary>
        private class Target : ScanTarget
        {
        }

        [Fact]
        public void LocallyStartedScannerRunsATaskThatTheWatcherFollowsToCompletedThenQuits()
        {
            // A fresh folder for each run: a.txt holds one address the e-mail expression matches
            // and b.txt holds none, which gives the two processed objects and one match asserted
            // below.
            var folder = Path.Combine(Path.GetTempPath(), "dlp-console-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "a.txt"), "Contact john.doe@example.com\n");
            File.WriteAllText(Path.Combine(folder, "b.txt"), "nothing here\n");

            // Binding port 0 lets the system pick a free port; the listener is stopped at once so
            // the scanner can take that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            ConsoleScanner.Location = AppDomain.CurrentDomain.BaseDirectory;
            ConsoleScanner.ScannerPortInNetworkMode = port;

            var control = new ScannerControlTask { Name = "local host control task", ScannerHost = "localhost", ScannerRpcPort = port };
            var ended = new ManualResetEvent(false);
            var exited = new ManualResetEvent(false);
            // Runs on each poll of the task: it copies the polled progress onto the target, where
            // the asserts read it, and sets ended once that progress counts as ended.
            control.OnScanStatusPolled = (id, host, target, progress, changed) =>
            {
                target.UpdateProgress(progress);
                if (ScannerWatcher.IsEnded(progress))
                    ended.Set();
            };
            control.OnScannerExited = host => exited.Set();

            // The returned process id is kept so the finally block can kill a scanner that did not
            // quit.
            int pid = ConsoleScanner.StartProcess(null, null, null);
            Assert.NotEqual(-1, pid);
            var scanner = Process.GetProcessById(pid);
            try
            {
                Assert.True(ConsoleScanner.CheckRpc("localhost", port, 40, 400, 60000), "the scanner does not answer");
                control.Start(true);
                control.EnsureWatcherStarted("localhost", port, 200);

                // The name console-test is the prefix of the files the finally block deletes from
                // the scanner's folder.
                var scanId = new ScanId(Guid.NewGuid(), "console-test");
                var email = new DLPConsoleWPF.Core.PatternDefinition(DLPConsoleWPF.Core.PatternDefinition.Types.Regexp, "e-mail") { Expr = @"\w+@\w+\.\w+" };
                // The summary holds the e-mail pattern as its child, and both are sent, since a
                // summary reaches the scanner only as its children's ids.
                var personal = new DLPConsoleWPF.Core.PatternDefinition(DLPConsoleWPF.Core.PatternDefinition.Types.Summary, "Personal data");
                personal.AddChild(email);
                // As ScanCommand builds them.
                var options = new ScanOptions { ExcludeExtensions = new StringCollection(), PerScanExtraScanOptions = new Scan().BuildExtraScanOptionsObject() };
                options.PerScanExtraScanOptions.MaxHitsPerFileForPattern = DLPConsoleWPF.Properties.Settings.Default.MaxHitsPerFileForPattern;
                options.PerScanExtraScanOptions.MaxCutOffFilesForPattern = DLPConsoleWPF.Properties.Settings.Default.MaxCutOffFilesForPattern;
                var response = ConsoleScanner.Rpc("localhost", port).StartScanning(scanId, folder,
                    new List<DLPConsoleWPF.Core.PatternDefinition> { personal, email }.ConvertAll(p => p.ToScannerPatternDefinition()), options, null, null);
                // A task id of -1 means the scan was refused; otherwise the id is what the watcher
                // polls.
                Assert.NotEqual(-1, response.ScanTaskId);

                var target = new Target { ScanTaskId = response.ScanTaskId };
                control.Watcher.AddScanTask(scanId, target);
                control.Watcher.SetNotifyScannerDone(true);

                // Each wait is bounded, so a scanner that hangs fails the test instead of blocking
                // it.
                Assert.True(ended.WaitOne(60000), "the task did not end");
                Assert.Equal(ScanStatus.Completed, target.Progress.Status);
                Assert.Equal(2, target.Progress.ProcessedObjects);
                Assert.Equal(1, target.Progress.MatchesCount);

                // No task left: the watcher has the control task tell the scanner to quit.
                Assert.True(exited.WaitOne(60000), "the control task did not stop the scanner");
                Assert.True(scanner.WaitForExit(30000), "the scanner is still running");
            }
            finally
            {
                // Cleanup runs even after a failed assert: it stops the control task, kills a
                // scanner that is still running, and removes the folder and the scan's files.
                control.Stop(5000);
                if (!scanner.HasExited)
                    scanner.Kill();
                Directory.Delete(folder, true);
                foreach (var db in Directory.GetFiles(ConsoleScanner.Location, "console-test-*"))
                    File.Delete(db);
            }
        }
    }
}
