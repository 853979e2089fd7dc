/*
 * Asks a scanner to pause one scan task over RPC. The host and port come from the target's remote
 * flag, the RPC endpoint is probed, and then the pause request is sent, with each stage reported
 * through the target's deployment status.
 */
using System;
using NLog;
using DLPCommon;

namespace DLPConsoleWPF.Core.Scanning
{
    public class PauseScanCommand : ScannerControlCommand
    {
        public PauseScanCommand()
            : base("PauseScanCommand")
        {
        }

        public ScanTarget Target { get; set; }
        public ScanId ScanId { get; set; }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public override void Execute()
        {
            var host = Target.IsRemote ? "localhost" : Target.Share.Host.Name;
            var port = Target.IsRemote ? DLPScanner.ScannerPortInNetworkMode : DLPScanner.ScannerPortInAppletMode;
            try
            {
                Target.SetDeploymentStatus("Checking RPC");
                // If the probe with arguments 2, 100 and 5000 fails, the command ends after
                // setting a status: no pause is sent and no exception is raised.
                if (!DLPScanner.CheckRpc(host, port, 2, 100, 5000))
                {
                    Target.SetDeploymentStatus("Failed to establish RPC connection");
                    return;
                }

                Target.SetDeploymentStatus("Pausing scan task");
                DLPScanner.Rpc(host, port).PauseScanning(ScanId, Target.ScanTaskId);
            }
            catch (Exception ex)
            {
                // Any error while probing or pausing is logged and shown as status text, so
                // Execute does not rethrow.
                logger.Error(ex);
                Target.SetDeploymentStatus("Unknown error: " + ex.Message ?? "");
            }
        }
    }
}
