/*
 * Deploys a scanner for one scan target and submits a scan task to it over RPC. Execute finds or
 * starts the scanner process through WMI, saves the connection details on _controller, waits for
 * RPC, and sends StartScanning with the converted patterns and options. The scanner's response, or
 * an error response built from each caught exception type, is passed to OnStartScanExecuted.
 */
using System;
using System.Collections.Generic;
using NLog;
using DLPCommon;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Properties;
using System.Collections.Specialized;


namespace DLPConsoleWPF.Core.Scanning
{
    public class ScanCommand : ScannerControlCommand
    {
        public ScanCommand()
            : base("ScanCommand")
        {
        }

        /// <summary>
        /// Must be set before Execute; each definition is converted with ToScannerPatternDefinition
        /// when the task is submitted.
        /// </summary>
        public List<PatternDefinition> PatternDefinitions { get; set; }
        public ScanTarget Target { get; set; }
        public ScanId ScanId { get; set; }
        /// <summary>
        /// Optional and null-checked before each call; it receives the scanner's response, or a
        /// built StartScanningResponse carrying an error code and the host name when a step throws.
        /// </summary>
        public Action<ScanTarget, StartScanningResponse> OnStartScanExecuted { get; set; }

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Runs Action on Dispose, so a using block can attach cleanup to scope exit; a null Action
        /// makes Dispose do nothing.
        /// </summary>
        public class ScopedActionExecutor : IDisposable
        {
            public Action Action { get; set; }

public void Dispose()
            {
                if (Action != null)
                    Action();
            }
        }

        public override void Execute()
        {
            // Declared outside the try so the finally block can read notifyDoneDisabled.
            var scannerHost = "";
            var login = "";
            var password = "";
            var notifyDoneDisabled = false;
            try
            {
                // Copies the current settings into DLPScanner's static ports; the pause, resume
                // and stop commands read those statics directly, so they use whatever values were
                // last copied here.
                DLPScanner.ScannerPortInNetworkMode = Settings.Default.ScannerPortInNetworkMode;
                DLPScanner.ScannerPortInAppletMode = Settings.Default.ScannerPortInAppletMode;
                int port = Target.IsRemote ? DLPScanner.ScannerPortInNetworkMode : DLPScanner.ScannerPortInAppletMode;
                scannerHost = Target.IsRemote ? "localhost" : Target.Share.Host.Name;
                login = Target.IsRemote ? null : Target.Share.Host.GetUser();
                password = Target.IsRemote ? null : Target.Share.Host.GetPassword();

                Target.SetDeploymentStatus("Checking for scanner process via WMI");

                bool restrictedPermissions = !Target.IsRemote;
                int processId;
                if (!DLPScanner.CheckProcess(scannerHost, login, password, restrictedPermissions, out processId))
                {
                    // Upload only happens for non-remote targets; remote ones go straight to
                    // starting the process.
                    if (!Target.IsRemote)
                    {
                        Target.SetDeploymentStatus("Uploading scanner");
                        DLPScanner.Upload(scannerHost, login, password);
                    }

                    Target.SetDeploymentStatus("Starting scanner");
                    // A null host is passed for remote targets; a result of -1 raises
                    // CantExecuteScannerException, which the general catch below handles.
                    processId = DLPScanner.StartProcess(Target.IsRemote ? null : scannerHost, login, password);
                    if (processId != -1)
                    {
                        _controller.NotifyScannerExecuted(scannerHost);
                    }
                    else
                        throw new CantExecuteScannerException("Failed to execute scanner");
                }

                // These are stored before the RPC check, so they stay recorded even if that check
                // then fails.
                _controller.ScannerHost = scannerHost;
                _controller.ScannerLogin = login;
                _controller.ScannerPassword = password;
                _controller.ScannerRpcPort = port;

                Target.SetDeploymentStatus("Checking RPC connection to scanner");
                // The probe arguments here are 40, 400 and 60000, larger than the 2, 100 and 5000
                // used by the pause, resume and stop commands.
                if (!DLPScanner.CheckRpc(scannerHost, port, 40, 400, 60000))
                {
                    throw new NoRpcConnectionException("No rpc connection");
                }

                _controller.EnsureWatcherStarted(scannerHost, port, 2500);

                Target.SetDeploymentStatus("Initiating scan task");

                // Done-notifications stay off while the task is submitted and registered, and are
                // switched back on afterwards, whether it finishes normally or by exception.
                _controller.Watcher.SetNotifyScannerDone(false);
                // Set only after the call returns, so finally re-enables notifications only if
                // they were switched off; a throw earlier leaves them as they were.
                notifyDoneDisabled = true;

                var list = new StringCollection();
                list.AddRange(LocalStoredConfig.Instance.ExcludeExtensions.ToArray());
                var scanopt = new ScanOptions
                    {
                        ExcludeExtensions = list,
                        PerScanExtraScanOptions = Target.Scan.BuildExtraScanOptionsObject()
                    };
                // The two pattern limits from application settings overwrite whatever the
                // extra-options object from the scan carried.
                scanopt.PerScanExtraScanOptions.MaxHitsPerFileForPattern = Settings.Default.MaxHitsPerFileForPattern;
                scanopt.PerScanExtraScanOptions.MaxCutOffFilesForPattern = Settings.Default.MaxCutOffFilesForPattern;
                // Share credentials come from the share's host even for remote targets, where the
                // process login and password above were null.
                StartScanningResponse resp = DLPScanner.Rpc(scannerHost, port).StartScanning(ScanId, Target.UncPath, PatternDefinitions.ConvertAll(p => p.ToScannerPatternDefinition()), scanopt, Target.Share.Host.GetUser(), Target.Share.Host.GetPassword());
                // The controller is told about the assignment before the result is checked, so it
                // also sees a task id of -1.
                _controller.NotifyScanTaskAssigned(scannerHost, Target.Share.Host.Name, resp.ScanTaskId, processId);
                if (OnStartScanExecuted != null)
                    OnStartScanExecuted(Target, resp);

                // A task id of -1 means no task was started: the target is marked failed with the
                // response's error string and is not added to the watcher.
                if (resp.ScanTaskId != -1)
                {
                    _controller.Watcher.AddScanTask(ScanId, Target);
                    Target.SetDeploymentStatus("Scan task started");
                }
                else
                {
                    Target.SetDeploymentStatus("Scan task wasn't started: " + resp.ErrorString);
                    Target.UpdateProgress(ScanStatus.StatusFailed);
                }
            }
            catch (ScannerUploadException ex)
            {
                // An access-denied upload is reported as a connection error, and any other upload
                // failure as a remote-start error.
                logger.Error(ex);
                Target.SetDeploymentStatus("Couldn't upload scanner");
                if (ex.Type == ScannerUploadException.Types.AccessDenied)
                {
                    if (OnStartScanExecuted != null)
                        OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorCantConnectToMachine, Target.Share.Host.Name));
                }
                else
                {
                    if (OnStartScanExecuted != null)
                        OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorCantStartRemoteExe, Target.Share.Host.Name));
                }
            }
            catch (NoRpcConnectionException ex)
            {
                logger.Error(ex);
                Target.SetDeploymentStatus("Failed to establish RPC connection");
                if (OnStartScanExecuted != null)
                    OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorCantConnectToMachine, Target.Share.Host.Name));
            }
            catch (WmiUnauthorizedAccessException ex)
            {
                logger.Error(ex);
                Target.SetDeploymentStatus("Authentication failed");
                if (OnStartScanExecuted != null)
                    OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorCantConnectToMachine, Target.Share.Host.Name));
            }
            catch (WmiUnhandledException ex)
            {
                logger.Error(ex);
                Target.SetDeploymentStatus("Unhandled WMI exception");
                if (OnStartScanExecuted != null)
                    OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorUnknown, Target.Share.Host.Name));
            }
            catch (WmiIsNotAvailableException ex)
            {
                logger.Error(ex);
                Target.SetDeploymentStatus("WMI is not available");
                if (OnStartScanExecuted != null)
                    OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorUnknown, Target.Share.Host.Name));
            }
            catch (Exception ex)
            {
                // Catches anything not listed above, including CantExecuteScannerException from a
                // failed start; the full exception text goes into the status.
                logger.Error(ex);
                Target.SetDeploymentStatus(String.Format("Unexpected exception: {0}", ex));
                if (OnStartScanExecuted != null)
                    OnStartScanExecuted(Target, new StartScanningResponse(Errors.DlpErrorUnknown, Target.Share.Host.Name));
            }
            finally
            {
                // Runs on every exit path once notifications were disabled, restoring them after
                // success, refusal or any caught failure.
                if (notifyDoneDisabled)
                    _controller.Watcher.SetNotifyScannerDone(true);
            }
        }
    }
}
