/*
 * Routes scan commands from the console to one ScannerControlTask per scanner host. Each task is
 * created and started lazily on the first StartScan for its host and is reused afterwards.
 * Commands are queued on the task with AddCommand instead of running here. Pause, resume, stop and
 * scanner shutdown are dropped silently when the host has no task or its task is not running.
 * Progress polled by a task comes back through OnScanStatusPolled, which hands it to the watcher
 * registered for that scan id. The executed and exited callbacks must be set before the first
 * StartScan for a host, because they are copied into the task only when it is created.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using DLPController;
using DLPCommon;
using DLPController.Common;
using DLPController.Common.Scanning;
using System.ServiceModel;

namespace DLPConsoleWPF.Core.Scanning
{
    public class ScanTaskManager
    {
        private const string LocalScannerHostName = "local host";
        private static ScanTaskManager _instance;
        /// <summary>
        /// Creates the single shared manager on first read and returns that same instance on later
        /// reads.
        /// </summary>
        public static ScanTaskManager Instance
        {
            get
            {
                if (_instance == null) _instance = new ScanTaskManager();

                return _instance;
            }
        }
        public OnScannerExecutedHandler OnScannerExecuted { get; set; }
        public OnScannerExitedHandler OnScannerExited { get; set; }
        /// <summary>
        /// statusChanged is passed unchanged from the polling task to the watcher.
        /// </summary>
        public delegate void OnScanTargetProgressPolled(ScanTarget target, ScanProgress progress,
            bool statusChanged);
        private readonly DLPCommon.ConcurrentDictionary<ScanId, OnScanTargetProgressPolled> _scanProgressPolledHandlersByScanId =
            new DLPCommon.ConcurrentDictionary<ScanId, OnScanTargetProgressPolled>();

        public void RegisterScanWatcher(ScanId scanId, OnScanTargetProgressPolled onScanTargetProgressPolled)
        {
            // Indexer assignment replaces any earlier watcher for the same scan, so only the
            // latest registered handler receives updates.
            _scanProgressPolledHandlersByScanId[scanId] = onScanTargetProgressPolled;
        }

        public void UnregisterScanWatcher(ScanId scanId)
        {
            _scanProgressPolledHandlersByScanId.Remove(scanId);
        }

        private readonly Dictionary<string, ScannerControlTask> _scannerControlTasksByScannerHost =
            new Dictionary<string, ScannerControlTask>();

        /// <summary>
        /// Looks up the watcher by scan id only, and polls for scans with no registered watcher are
        /// discarded.
        /// </summary>
        void OnScanStatusPolled(ScanId scanId, string scannerHostName, ScanTarget scanTarget, ScanProgress scanProgress,
            bool statusChanged)
        {
            OnScanTargetProgressPolled handler = null;
            if (_scanProgressPolledHandlersByScanId.TryGetValue(scanId, out handler))
            {
                handler(scanTarget, scanProgress, statusChanged);
            }
        }

        string GetScannerHostName(ScanTarget target)
        {
            // Chooses the dictionary key for a target. Every remote target shares the one task
            // keyed by the constant, while other targets get a task per share host name, so shares
            // on two different hosts yield two tasks.
            return target.IsRemote ? LocalScannerHostName : target.Share.Host.Name;
        }
        public void StartScan(ScanId scanId, ScanTarget scanTarget, List<PatternDefinition> definitions, Action<ScanTarget, StartScanningResponse> startScanExecuted)
        {
            logger.Info("Queuing StartScan({0}, {1}) command", scanId.Value, scanTarget.UncPath);
            var scannerHostName = GetScannerHostName(scanTarget);
            // A host keeps its entry after StopAllControlTasks, so this branch does not recreate
            // or restart a stopped task.
            if (!_scannerControlTasksByScannerHost.ContainsKey(scannerHostName))
            {
                _scannerControlTasksByScannerHost[scannerHostName] = new ScannerControlTask
                {
                    Name = string.Format("{0} control task", scannerHostName)
                };
                var scannerControlTask = _scannerControlTasksByScannerHost[scannerHostName];
                scannerControlTask.OnScanStatusPolled = OnScanStatusPolled;
                scannerControlTask.OnScannerExecuted = OnScannerExecuted;
                scannerControlTask.OnScannerExited = OnScannerExited;
                scannerControlTask.Start(false);
            }
            // StartScan returns once the command is queued, and the queued command carries
            // startScanExecuted for the start response.
            _scannerControlTasksByScannerHost[scannerHostName].AddCommand(new ScanCommand
            {
                Target = scanTarget,
                PatternDefinitions = definitions,
                ScanId = scanId,
                OnStartScanExecuted = startScanExecuted
            });
        }

        public void PauseScan(ScanId scanId, ScanTarget scanTarget)
        {
            logger.Info("Queuing PauseScan({0}, {1}) command", scanId.Value, scanTarget.ScanTaskId);
            var scannerHostName = GetScannerHostName(scanTarget);
            if (_scannerControlTasksByScannerHost.ContainsKey(scannerHostName))
            {
                var scannerControlTask = _scannerControlTasksByScannerHost[scannerHostName];
                // Only a running task accepts the pause, and otherwise the request is dropped
                // without error or log.
                if (scannerControlTask.IsRunning())
                {
                    scannerControlTask.AddCommand(new PauseScanCommand
                    {
                        Target = scanTarget,
                        ScanId = scanId
                    });
                }
            }
        }

        public void ResumeScan(ScanId scanId, ScanTarget scanTarget)
        {
            logger.Info("Queuing ResumeScan({0}, {1}) command", scanId.Value, scanTarget.ScanTaskId);
            var scannerHostName = GetScannerHostName(scanTarget);
            if (_scannerControlTasksByScannerHost.ContainsKey(scannerHostName))
            {
                var scannerControlTask = _scannerControlTasksByScannerHost[scannerHostName];
                if (scannerControlTask.IsRunning())
                {
                    scannerControlTask.AddCommand(new ResumeScanCommand
                    {
                        Target = scanTarget,
                        ScanId = scanId
                    });
                }
            }
        }

        public void StopScan(ScanId scanId, ScanTarget scanTarget)
        {
            logger.Info("Queuing StopScan({0}, {1}) command", scanId.Value, scanTarget.ScanTaskId);
            var scannerHostName = GetScannerHostName(scanTarget);
            if (_scannerControlTasksByScannerHost.ContainsKey(scannerHostName))
            {
                var scannerControlTask = _scannerControlTasksByScannerHost[scannerHostName];
                if (scannerControlTask.IsRunning())
                {
                    scannerControlTask.AddCommand(new StopScanCommand
                    {
                        Target = scanTarget,
                        ScanId = scanId
                    });
                }
            }
        }

        public void StopScanner(string scannedHost, string login, string pass, bool remoteScan)
        {
            logger.Info("Queuing StopScanner({0}) command", scannedHost);
            string server = "localhost";
            string loginSISAdmin = null;
            string passSISAdmin = null;
            // For a remote scan the command targets "localhost" with null credentials and uses the
            // task keyed by the constant. Otherwise it targets scannedHost with the given login
            // and password and uses the task keyed by scannedHost.
            if (!remoteScan)
            {
                server = scannedHost;
                loginSISAdmin = login;
                passSISAdmin = pass;
            }
            // This key must match what GetScannerHostName produced in StartScan, or no task is
            // found and nothing is queued.
            string taskKey = remoteScan ? LocalScannerHostName : server;
            if (_scannerControlTasksByScannerHost.ContainsKey(taskKey))
            {
                var scannerControlTask = _scannerControlTasksByScannerHost[taskKey];
                if (scannerControlTask.IsRunning())
                {
                    scannerControlTask.AddCommand(new StopScannerCommand()
                    {
                       Server = server,
                       Login = loginSISAdmin,
                       Password = passSISAdmin
                    });
                }
            }
        }

        public void StopAllControlTasks()
        {
            logger.Info("StopAllControlTasks()");
            foreach (var kvPair in _scannerControlTasksByScannerHost)
            {
                logger.Info("Stopping control task for host {0}", kvPair.Key);
                // Each task is stopped in turn with 5000 passed to Stop, and the entries stay in
                // the dictionary afterwards.
                kvPair.Value.Stop(5000);
            }
        }
        static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
