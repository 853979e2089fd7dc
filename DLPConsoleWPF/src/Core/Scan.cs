using System;
using System.Collections.Generic;
using System.IO;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using DLPCommon;
using DLPConsoleWPF.Common;
using DLPConsoleWPF.Core.Scanning;
using DLPController.Common.Scanning;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Entity mapped to the "Scan" table: a named scan with its target definitions, the targets they
    /// give, its patterns and its history. Start, Pause, Resume and Stop go through ScanTaskManager
    /// to the scanners; their progress comes back through the watcher to each target's
    /// UpdateProgress and from there to OnTargetProgress. Events are raised on the thread that
    /// brings the change, often not the UI thread.
    /// </summary>
    [Table("Scan")]
    public class Scan
    {
        public enum States
        {
            Done,
            InProgress,
            Paused,
            Initializing,
            Stopping
        }

        public enum Modes
        {
            Normal,
            Silent,
            OnlyErrorTargets
        }

        public delegate void ScanStateChangedHandler(States state);
        public delegate void ScanModeChangedHandler(Modes mode);
        public delegate void OnTargetDoneHandler(ScanTarget target, string dbPath);
        public delegate void OnTargetsChangedHandler();
        public delegate void ScanTargetStateChangedHandler(ScanTarget target);

        public event ScanStateChangedHandler ScanStateChanged;
        public event ScanModeChangedHandler ScanModeChanged;
        public event OnTargetDoneHandler OnTargetDone;
        public event OnTargetsChangedHandler OnTargetsChanged;
        public event ScanTargetStateChangedHandler ScanTargetStateChanged;

        private readonly object _lock = new object();
        private readonly List<ScanTarget> _activeTargets = new List<ScanTarget>();
        private ScanId _scanId;
        private DateTime _runTime;
        private States _state = States.Done;
        private Modes _currentMode = Modes.Normal;

        public Scan()
        {
            Id = Guid.NewGuid();
            Targets = new List<ScanTarget>();
            Patterns = new List<ScanPattern>();
            HistoryList = new List<ScanHistory>();
            ScanTargetDefinitions = new List<ScanTargetDefinition>();
        }

        public Guid Id { get; set; }
        public string Name { get; set; }
        public DateTime LastScanDateTime { get; set; }

        public virtual List<ScanTarget> Targets { get; set; }
        public virtual List<ScanPattern> Patterns { get; set; }
        public virtual List<ScanHistory> HistoryList { get; set; }
        public virtual List<ScanTargetDefinition> ScanTargetDefinitions { get; set; }

        [NotMapped]
        public States State
        {
            get { return _state; }
        }

        [NotMapped]
        public Modes CurrentMode
        {
            get { return _currentMode; }
        }

        /// <summary>
        /// Rebuilds Targets from ScanTargetDefinitions, one target per path; targets that are
        /// still meant keep their stored last result.
        /// </summary>
        public void RepopulateScanTargets()
        {
            var targets = new List<ScanTarget>();
            foreach (var definition in ScanTargetDefinitions)
            {
                foreach (var target in definition.ToScanTargets(this))
                {
                    var old = Targets.FirstOrDefault(t => string.Equals(t.UncPath, target.UncPath, StringComparison.CurrentCultureIgnoreCase));
                    if (targets.All(t => !string.Equals(t.UncPath, target.UncPath, StringComparison.CurrentCultureIgnoreCase)))
                        targets.Add(old ?? target);
                }
            }
            Targets = targets;
            if (OnTargetsChanged != null)
                OnTargetsChanged();
        }

        /// <summary>
        /// The scanner's options for this scan: the document categories added in the settings.
        /// </summary>
        public ExtraScanOptions BuildExtraScanOptionsObject()
        {
            var options = new ExtraScanOptions { ScanId = Id };
            foreach (var category in LocalStoredConfig.Instance.AdditionalDocumentCategories)
            {
                options.AdditionalDocumentCategoriesList.Add(new SerializableKeyValuePair { Key = category.Key, Value = category.Value });
            }
            return options;
        }

        /// <summary>
        /// The scan's patterns with the children of its summaries, and the exception patterns the
        /// scanner reports its file errors under.
        /// </summary>
        private List<PatternDefinition> BuildPatternDefinitions()
        {
            List<PatternDefinition> all;
            lock (DLPDbContext.Instance.DbLock)
            {
                all = DLPDbContext.Instance.Patterns.ToList();
            }
            all.ForEach(p => p.RestoreChildren(all));

            var result = new List<PatternDefinition>();
            Action<PatternDefinition> add = null;
            add = p =>
            {
                if (p == null || result.Contains(p))
                    return;
                result.Add(p);
                if (p.Children != null)
                    foreach (var child in p.Children)
                        add(child);
            };
            foreach (var scanPattern in Patterns)
                add(all.FirstOrDefault(p => p.Id == scanPattern.PatternId));
            foreach (var exception in all.Where(p => p.Type == (long)PatternDefinition.Types.Exception))
                add(exception);
            return result;
        }

        /// <summary>
        /// Starts a task on the scanners for each target, or with OnlyErrorTargets for each target
        /// whose last run ended with an error. Does nothing unless the scan is Done.
        /// </summary>
        public void Start(Modes mode)
        {
            List<ScanTarget> targets;
            lock (_lock)
            {
                if (_state != States.Done)
                    return;
                targets = mode == Modes.OnlyErrorTargets
                              ? Targets.Where(t => t.Progress != null && t.Progress.Error != Errors.NoError).ToList()
                              : Targets.ToList();
                if (targets.Count == 0)
                    return;
                _currentMode = mode;
                _scanId = new ScanId(Id, Name);
                // Whole seconds: the run's results folder and history entry are named by it.
                var now = DateTime.Now;
                _runTime = new DateTime(now.Ticks - now.Ticks % TimeSpan.TicksPerSecond);
                _activeTargets.Clear();
                _activeTargets.AddRange(targets);
                _state = States.Initializing;
            }
            logger.Info("Starting scan {0} on {1} targets, mode {2}", Name, targets.Count, mode);
            if (ScanModeChanged != null)
                ScanModeChanged(mode);
            if (ScanStateChanged != null)
                ScanStateChanged(States.Initializing);

            var definitions = BuildPatternDefinitions();
            ScanTaskManager.Instance.RegisterScanWatcher(_scanId, (target, progress, statusChanged) => target.UpdateProgress(progress));
            foreach (var target in targets)
            {
                target.ScanTaskId = -1;
                target.UpdateProgress(new ScanProgress(ScanStatus.Stopped) { IsQueued = true });
                ScanTaskManager.Instance.StartScan(_scanId, target, definitions, OnStartScanExecuted);
            }
        }

        /// <summary>
        /// The scanner's answer to a target's start: an accepted task gets watched, a refused one
        /// (or a failed deployment) ends the target with the error.
        /// </summary>
        private void OnStartScanExecuted(ScanTarget target, StartScanningResponse response)
        {
            if (response.ScanTaskId == -1)
            {
                logger.Error("Scan {0}: target {1} not started: {2} {3}", Name, target.UncPath, response.Error, response.Message);
                var progress = new ScanProgress(ScanStatus.Error) { Error = response.Error, CurrentObject = response.Message };
                target.UpdateProgress(progress);
                return;
            }

            target.ScanTaskId = response.ScanTaskId;
            if (ChangeState(States.InProgress, States.Initializing))
                return;
            States state;
            lock (_lock)
            {
                state = _state;
            }
            if (state == States.Stopping)
                ScanTaskManager.Instance.StopScan(_scanId, target);
            else if (state == States.Paused)
                ScanTaskManager.Instance.PauseScan(_scanId, target);
        }

        public void Pause()
        {
            if (!ChangeState(States.Paused, States.InProgress, States.Initializing))
                return;
            foreach (var target in RunningTargets())
                ScanTaskManager.Instance.PauseScan(_scanId, target);
        }

        public void Resume()
        {
            if (!ChangeState(States.InProgress, States.Paused))
                return;
            foreach (var target in RunningTargets())
                ScanTaskManager.Instance.ResumeScan(_scanId, target);
        }

        /// <summary>
        /// Asks the scanners to stop every task; the scan is Done once each has ended.
        /// </summary>
        public void Stop()
        {
            if (!ChangeState(States.Stopping, States.InProgress, States.Paused, States.Initializing))
                return;
            foreach (var target in RunningTargets())
                ScanTaskManager.Instance.StopScan(_scanId, target);
        }

        /// <summary>
        /// Called by a target whose progress changed hands. A target ends with Completed, Error, or
        /// Stopped when no longer queued; the scan is Done when its last target has ended.
        /// </summary>
        public void OnTargetProgress(ScanTarget target, bool statusChanged)
        {
            if (statusChanged && ScanTargetStateChanged != null)
                ScanTargetStateChanged(target);

            var progress = target.Progress;
            if (!ScannerWatcher.IsEnded(progress))
                return;

            bool last;
            lock (_lock)
            {
                if (!_activeTargets.Remove(target))
                    return;
                last = _activeTargets.Count == 0;
            }
            int taskId = target.ScanTaskId;
            target.ScanTaskId = -1;
            if (progress.Status == ScanStatus.Completed)
                TargetDone(target, taskId);
            if (last)
                Finish();
        }

        /// <summary>
        /// Brings the target's task database (named by the scanner "&lt;scan name&gt;-&lt;task id&gt;")
        /// from the scanner's host into this run's results folder and records the run in the
        /// scan's history; OnTargetDone gets the local path, or null when the copy failed.
        /// </summary>
        private void TargetDone(ScanTarget target, int taskId)
        {
            string dbPath = ScanResults.TargetDbPath(Id, _runTime, target);
            try
            {
                Directory.CreateDirectory(Path.GetDirectoryName(dbPath));
                var host = target.Share.Host;
                bool remote = target.IsRemote;
                DLPScanner.DownloadDB(remote ? "localhost" : host.Name, remote ? null : host.GetUser(), remote ? null : host.GetPassword(),
                    remote, FileUtils.PurifiedPath(_scanId.Value) + "-" + taskId, dbPath);
                lock (DLPDbContext.Instance.DbLock)
                {
                    if (!HistoryList.Any(h => h.ScanDateTime == _runTime))
                        HistoryList.Add(new ScanHistory { Scan = this, ScanDateTime = _runTime });
                    LastScanDateTime = _runTime;
                }
            }
            catch (Exception ex)
            {
                logger.Error("Scan {0}: results of {1} not downloaded: {2}", Name, target.UncPath, ex);
                dbPath = null;
            }
            if (OnTargetDone != null)
                OnTargetDone(target, dbPath);
        }

        private void Finish()
        {
            ScanTaskManager.Instance.UnregisterScanWatcher(_scanId);
            lock (DLPDbContext.Instance.DbLock)
            {
                DLPDbContext.Instance.SaveChanges();
            }
            logger.Info("Scan {0} done", Name);
            SetState(States.Done);
        }

        private List<ScanTarget> RunningTargets()
        {
            lock (_lock)
            {
                return _activeTargets.Where(t => t.ScanTaskId != -1).ToList();
            }
        }

        private bool ChangeState(States state, params States[] from)
        {
            lock (_lock)
            {
                if (!from.Contains(_state))
                    return false;
                _state = state;
            }
            if (ScanStateChanged != null)
                ScanStateChanged(state);
            return true;
        }

        private void SetState(States state)
        {
            lock (_lock)
            {
                _state = state;
            }
            if (ScanStateChanged != null)
                ScanStateChanged(state);
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
