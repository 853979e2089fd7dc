/*
 * Asks a scanner to stop one scan task over RPC. It first checks that the target and its share,
 * host and scan are all present, then probes the endpoint and sends the stop request, reporting
 * each stage as deployment status and logging errors instead of throwing.
 */
using System;
using NLog;
using DLPCommon;

namespace DLPConsoleWPF.Core.Scanning
{
    public class StopScanCommand : ScannerControlCommand
    {
        public StopScanCommand()
            : base("StopScanCommand")
        {
        }

        public ScanTarget Target { get; set; }
        public ScanId ScanId { get; set; }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public override void Execute()
        {
            // An incomplete target makes the command return silently, with no status set, because
            // the host lookup and status calls below go through these objects.
            if (Target == null || Target.Share == null || Target.Share.Host == null || Target.Scan == null)
            {
                return;
            }
            string host = Target.IsRemote ? "localhost" : Target.Share.Host.Name;
            int port = Target.IsRemote ? DLPScanner.ScannerPortInNetworkMode : DLPScanner.ScannerPortInAppletMode;
            try
            {
                // Logs the host and task id before contacting the scanner, so the attempt is
                // recorded even if the probe or the call fails.
                logger.Info("Executing StopScanCommand: {0}, {1}", host, Target.ScanTaskId);

                Target.SetDeploymentStatus("Checking RPC");
                // A failed probe (2, 100, 5000) ends the command with a status message, and no
                // stop request is sent.
                if (!DLPScanner.CheckRpc(host, port, 2, 100, 5000))
                {
                    Target.SetDeploymentStatus("Failed to establish RPC connection");
                    return;
                }

                Target.SetDeploymentStatus("Stopping scan task");
                DLPScanner.Rpc(host, port).StopScanning(ScanId, Target.ScanTaskId);
            }
            catch (Exception ex)
            {
                logger.Error(ex);
                Target.SetDeploymentStatus("Unknown error: " + ex.Message ?? "");
            }
        }
    }
}
