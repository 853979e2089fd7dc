/*
 * Runs the scanner control of one host on two threads. Callers queue commands with AddCommand, and
 * Execute takes them out one at a time and runs them in order. Meanwhile a ScannerWatcher, started
 * by EnsureWatcherStarted, polls every task registered with AddScanTask and passes each answer
 * through NotifyProgress to OnScanStatusPolled. When all watched tasks have ended and notification
 * is on, the watcher calls NotifyScannerDone, which puts a StopScannerCommand with the stored host
 * and credentials back on the same queue. The _commands lock guards both the queue and the
 * replacement of Watcher.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using DLPCommon;
using DLPConsoleWPF.Core;
using DLPConsoleWPF.Core.Scanning;
using NLog;

namespace DLPController.Common.Scanning
{
    public delegate void OnScannerExecutedHandler(string scannerHost);
    public delegate void OnScannerExitedHandler(string scannerHost);
    /// <summary>
    /// statusChanged is true on a task's first poll and whenever its Status differs from the
    /// previous poll; changes only in Error or IsQueued do not set it.
    /// </summary>
    public delegate void OnScanStatusPolledHandler(ScanId scanId, string scannerHost, ScanTarget target, ScanProgress progress, bool statusChanged);

    /// <summary>
    /// Drives the scanner of one host: runs the commands queued for it one after another on its
    /// own thread, and keeps a watcher that polls the progress of the tasks started there.
    /// </summary>
    public class ScannerControlTask : AbstractTask
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Shared between callers of AddCommand and the Execute thread, so every access goes
        /// through lock (_commands).
        /// </summary>
        private readonly Queue<ScannerControlCommand> _commands = new Queue<ScannerControlCommand>();
        /// <summary>
        /// Auto-reset, so one Set wakes Execute once; commands queued before it wakes still all
        /// run, because Execute empties the queue before it waits again.
        /// </summary>
        private readonly AutoResetEvent _commandAdded = new AutoResetEvent(false);

        public OnScanStatusPolledHandler OnScanStatusPolled { get; set; }
        public OnScannerExecutedHandler OnScannerExecuted { get; set; }
        public OnScannerExitedHandler OnScannerExited { get; set; }

        /// <summary>
        /// Where the scanner answers, as the last ScanCommand found it.
        /// </summary>
        public string ScannerHost { get; set; }
        public string ScannerLogin { get; set; }
        public string ScannerPassword { get; set; }
        public int ScannerRpcPort { get; set; }

        public ScannerWatcher Watcher { get; private set; }

        public void AddCommand(ScannerControlCommand command)
        {
            // Set before enqueueing so the command can reach this controller, its Watcher and its
            // notifications when it runs.
            command.Controller = this;
            lock (_commands)
            {
                _commands.Enqueue(command);
            }
            // Signalled outside the lock. Execute rechecks the queue under the lock after every
            // wake, so a command added just before the wait is still picked up.
            _commandAdded.Set();
        }

        /// <summary>
        /// Starts polling the scanner at host:port every interval ms, unless a watcher already
        /// polls it.
        /// </summary>
        public void EnsureWatcherStarted(string host, int port, int interval)
        {
            // Takes the queue's lock, so two concurrent callers cannot each build a watcher for
            // the same scanner.
            lock (_commands)
            {
                var watcher = Watcher;
                // Example: a running watcher on A:10 is kept when asked for A:10 again. Asked for
                // A:11, it is stopped and replaced, and the new watcher starts with no watched
                // tasks.
                if (watcher != null && watcher.IsRunning() && watcher.Host == host && watcher.Port == port)
                    return;
                if (watcher != null)
                    watcher.Stop(-1);
                Watcher = new ScannerWatcher(this, host, port, interval) { Name = string.Format("{0}:{1} watcher", host, port) };
                Watcher.Start(true);
            }
        }

        public void NotifyScannerExecuted(string scannerHost)
        {
            logger.Info("Scanner started on {0}", scannerHost);
            if (OnScannerExecuted != null)
                OnScannerExecuted(scannerHost);
        }

        public void NotifyScannerExited(string scannerHost)
        {
            logger.Info("Scanner on {0} has exited", scannerHost);
            if (OnScannerExited != null)
                OnScannerExited(scannerHost);
        }

        public void NotifyScanTaskAssigned(string scannerHost, string targetHost, int scanTaskId, int scannerProcessId)
        {
            logger.Info("Scanner {0} (pid {1}) assigned task {2} for host {3}", scannerHost, scannerProcessId, scanTaskId, targetHost);
        }

        /// <summary>
        /// From the watcher: every task it watched has ended, so the scanner is told to quit.
        /// </summary>
        internal void NotifyScannerDone(ScannerWatcher watcher)
        {
            logger.Info("No scan tasks left on {0}", watcher.Host);
            // Queued rather than run here, because this is called on the watcher's thread; the
            // command runs later on the control thread and checks the watcher's task count again
            // at that point.
            AddCommand(new StopScannerCommand { Server = ScannerHost, Login = ScannerLogin, Password = ScannerPassword });
        }

        internal void NotifyProgress(ScannerWatcher watcher, ScanId scanId, ScanTarget target, ScanProgress progress, bool statusChanged)
        {
            if (OnScanStatusPolled != null)
                OnScanStatusPolled(scanId, watcher.Host, target, progress, statusChanged);
        }

        protected override void Execute()
        {
            CurrentStatus = Status.Running;
            // Index 0 is the shutdown event, so WaitAny returning 0 ends the loop; any other index
            // means a command was added.
            var waitHandles = new WaitHandle[] { ShutdownEvent, _commandAdded };
            while (true)
            {
                ScannerControlCommand command = null;
                lock (_commands)
                {
                    if (_commands.Count > 0)
                        command = _commands.Dequeue();
                }
                if (command == null)
                {
                    if (WaitHandle.WaitAny(waitHandles) == 0)
                        break;
                    continue;
                }
                // Checked again after a dequeue so a pending shutdown wins over queued commands;
                // the command just taken is dropped then.
                if (ShutdownEvent.WaitOne(0))
                    break;

                logger.Info("{0}: executing {1}", Name, command.Name);
                // A failing command is logged and the loop goes on to the next one, so one bad
                // command does not end the control thread.
                try
                {
                    command.Execute();
                }
                catch (Exception ex)
                {
                    logger.Error("{0}: {1} failed: {2}", Name, command.Name, ex);
                }
            }

            var watcher = Watcher;
            // The watcher is stopped too, so it no longer polls or queues commands for a
            // controller that has stopped.
            if (watcher != null)
                watcher.Stop(1000);
            CurrentStatus = Status.Stopped;
            CompletedEvent.Set();
        }
    }

    /// <summary>
    /// Polls GetProgress for each scan task started on one scanner and hands every answer to its
    /// control task, until the task has ended: Completed, Error, or Stopped and no longer queued.
    /// A task whose scanner stops answering ends with DlpErrorCantConnectToMachine.
    /// </summary>
    public class ScannerWatcher : AbstractTask
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Which scan and target to ask about, plus the last progress seen. That progress is used
        /// to detect status changes and as the base when a poll fails.
        /// </summary>
        private class WatchedTask
        {
            public ScanId ScanId;
            public ScanTarget Target;
            public ScanProgress Last;
        }

        private readonly ScannerControlTask _controller;
        private readonly int _interval;
        private readonly List<WatchedTask> _tasks = new List<WatchedTask>();
        /// <summary>
        /// _notifyScannerDone gates the done report; _watchedSinceDone makes the report fire once
        /// per batch of tasks, being set by AddScanTask and cleared when done is reported.
        /// </summary>
        private bool _notifyScannerDone;
        private bool _watchedSinceDone;

        public ScannerWatcher(ScannerControlTask controller, string host, int port, int interval)
        {
            _controller = controller;
            Host = host;
            Port = port;
            _interval = interval;
        }

        public string Host { get; private set; }
        public int Port { get; private set; }

        public int TasksCount
        {
            get
            {
                lock (_tasks)
                {
                    return _tasks.Count;
                }
            }
        }

        public void AddScanTask(ScanId scanId, ScanTarget target)
        {
            lock (_tasks)
            {
                _tasks.Add(new WatchedTask { ScanId = scanId, Target = target });
                _watchedSinceDone = true;
            }
        }

        /// <summary>
        /// While off, running out of tasks does not count as the scanner being done (a task is
        /// being started).
        /// </summary>
        public void SetNotifyScannerDone(bool notify)
        {
            lock (_tasks)
            {
                _notifyScannerDone = notify;
            }
        }

        public static bool IsEnded(ScanProgress progress)
        {
            return progress.Status == ScanStatus.Completed || progress.Status == ScanStatus.Error ||
                   (progress.Status == ScanStatus.Stopped && !progress.IsQueued);
        }

        /// <summary>
        /// Runs until stopped; each time the tasks it watched have all ended it tells the control
        /// task once.
        /// </summary>
        protected override void Execute()
        {
            CurrentStatus = Status.Running;
            // WaitOne(_interval) both spaces the polling rounds and ends the loop as soon as
            // shutdown is signalled.
            while (!ShutdownEvent.WaitOne(_interval))
            {
                List<WatchedTask> tasks;
                lock (_tasks)
                {
                    // Polls a copy taken under the lock, so AddScanTask and Poll's removals can
                    // change _tasks while the RPC calls run unlocked.
                    tasks = _tasks.ToList();
                }
                foreach (var task in tasks)
                    Poll(task);

                bool done;
                lock (_tasks)
                {
                    // Example: two tasks are added and both end in one round. Count is 0, and with
                    // notification on and _watchedSinceDone true, done fires once. Later rounds
                    // stay quiet until AddScanTask is called again.
                    done = _tasks.Count == 0 && _notifyScannerDone && _watchedSinceDone;
                    if (done)
                        _watchedSinceDone = false;
                }
                if (done)
                    _controller.NotifyScannerDone(this);
            }
            CurrentStatus = Status.Stopped;
            CompletedEvent.Set();
        }

        private void Poll(WatchedTask task)
        {
            ScanProgress progress;
            try
            {
                progress = DLPScanner.Rpc(Host, Port).GetProgress(task.ScanId, task.Target.ScanTaskId);
            }
            catch (Exception ex)
            {
                logger.Error("GetProgress({0}, {1}) on {2}:{3} failed: {4}", task.ScanId.Value, task.Target.ScanTaskId, Host, Port, ex.Message);
                // On a failed call the last known counters are kept and the status is forced to
                // Error. IsEnded counts Error as ended, so an unreachable scanner's task is
                // dropped after one failed poll.
                progress = task.Last != null ? task.Last.Clone() : new ScanProgress();
                progress.Status = ScanStatus.Error;
                progress.Error = Errors.DlpErrorCantConnectToMachine;
            }

            bool statusChanged = task.Last == null || task.Last.Status != progress.Status;
            task.Last = progress;
            if (IsEnded(progress))
            {
                lock (_tasks)
                {
                    _tasks.Remove(task);
                }
            }
            // Reported after the removal, so a handler that reads TasksCount already sees the
            // ended task gone.
            _controller.NotifyProgress(this, task.ScanId, task.Target, progress, statusChanged);
        }
    }
}
