using System;
using System.Threading;
using DLPConsoleWPF.Properties;
using NLog;

namespace DLPConsoleWPF.Core.Scanning
{
    /// <summary>
    /// Tells the scanner on Server to quit, waits for its process to end and, for a scanner that
    /// was uploaded to its host, deletes it there when the ScannerSelfDelete setting asks so. A
    /// scanner that got new tasks since the command was queued is left running.
    /// </summary>
    public class StopScannerCommand : ScannerControlCommand
    {
        private const string LocalHost = "localhost";
        private const int ExitWaitMs = 10000;

        public StopScannerCommand()
            : base("StopScannerCommand")
        {
        }

        public string Server { get; set; }
        public string Login { get; set; }
        public string Password { get; set; }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public override void Execute()
        {
            if (Server == null)
                return;
            var watcher = _controller.Watcher;
            if (watcher != null && watcher.TasksCount > 0)
            {
                logger.Info("Scanner on {0} has tasks again, not stopping it", Server);
                return;
            }

            bool isApplet = Server != LocalHost;
            int port = isApplet ? DLPScanner.ScannerPortInAppletMode : DLPScanner.ScannerPortInNetworkMode;
            try
            {
                if (DLPScanner.CheckRpc(Server, port, 2, 100, 5000))
                {
                    logger.Info("Asking scanner on {0} to quit", Server);
                    DLPScanner.Rpc(Server, port).Quit();
                }

                int pid;
                var waited = 0;
                while (DLPScanner.CheckProcess(Server, Login, Password, isApplet, out pid) && waited < ExitWaitMs)
                {
                    Thread.Sleep(500);
                    waited += 500;
                }

                if (isApplet && Settings.Default.ScannerSelfDelete)
                    DLPScanner.DeleteScanner(Server, Login, Password);
            }
            catch (Exception ex)
            {
                logger.Error("Stopping scanner on {0} failed: {1}", Server, ex);
            }
            _controller.NotifyScannerExited(Server);
        }
    }
}
