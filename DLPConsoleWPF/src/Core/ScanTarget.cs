using System;
using System.ComponentModel;
using System.ComponentModel.DataAnnotations.Schema;
using DLPCommon;

namespace DLPConsoleWPF.Core
{
    /// <summary>
    /// Entity mapped to the "ScanTarget" table: one share, or one folder of a share, that a scan
    /// reads. Besides the stored path and last result it carries, while the scan runs, the
    /// scanner's task id, the latest progress and the deployment status.
    /// </summary>
    [Table("ScanTarget")]
    public class ScanTarget : INotifyPropertyChanged
    {
        private ScanProgress _progress;
        private string _deploymentStatus;

        protected ScanTarget()
        {
            Id = Guid.NewGuid();
            ScanTaskId = -1;
        }

        public ScanTarget(Scan scan, Share share) : this(scan, share, null)
        {
        }

        /// <summary>
        /// With a folder the target is that folder below the share's root.
        /// </summary>
        public ScanTarget(Scan scan, Share share, string folder) : this()
        {
            Scan = scan;
            ScanId = scan.Id;
            Share = share;
            HostId = share.Host != null ? share.Host.Id : share.HostId;
            ShareId = share.Id;
            UncPath = string.IsNullOrEmpty(folder) ? share.UncPath : share.UncPath + "\\" + folder.TrimStart('\\');
        }

        public Guid ScanId { get; set; }
        public Guid Id { get; set; }
        public Guid HostId { get; set; }
        public Guid ShareId { get; set; }
        public string UncPath { get; set; }
        public virtual Scan Scan { get; set; }
        public virtual Share Share { get; set; }

        /// <summary>
        /// Status and error of the last run, as ScanStatus and Errors numbers.
        /// </summary>
        public long LastStatus { get; set; }
        public long LastError { get; set; }

        /// <summary>
        /// Network-mode hosts (every scan mode but Applet) are read over the network by the scanner
        /// on this machine; applet-mode hosts run their own scanner.
        /// </summary>
        [NotMapped]
        public bool IsRemote
        {
            get { return Share.Host.GetScanMode() != (long)CredentialScanMode.Applet; }
        }

        /// <summary>
        /// The scanner's id of the task that scans this target, -1 while none runs.
        /// </summary>
        [NotMapped]
        public int ScanTaskId { get; set; }

        [NotMapped]
        public ScanProgress Progress
        {
            get { return _progress; }
        }

        [NotMapped]
        public string DeploymentStatus
        {
            get { return _deploymentStatus; }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        private void NotifyPropertyChanged(string name)
        {
            var handler = PropertyChanged;
            if (handler != null)
                handler(this, new PropertyChangedEventArgs(name));
        }

        /// <summary>
        /// Tells what the scanner's control is doing for this target.
        /// </summary>
        public void SetDeploymentStatus(string status)
        {
            logger.Info("{0}: {1}", UncPath, status);
            _deploymentStatus = status;
            NotifyPropertyChanged("DeploymentStatus");
        }

        /// <summary>
        /// Sets the status alone; the error and counters of the latest progress are kept.
        /// </summary>
        public void UpdateProgress(ScanStatus status)
        {
            var progress = _progress != null ? _progress.Clone() : new ScanProgress();
            progress.Status = status;
            UpdateProgress(progress);
        }

        /// <summary>
        /// Takes a progress from the scanner (or made here) and hands it on to the scan.
        /// </summary>
        public void UpdateProgress(ScanProgress progress)
        {
            var old = _progress;
            bool changed = old == null || old.Status != progress.Status || old.Error != progress.Error || old.IsQueued != progress.IsQueued;
            _progress = progress;
            LastStatus = (long)progress.Status;
            LastError = (long)progress.Error;
            NotifyPropertyChanged("Progress");
            if (Scan != null)
                Scan.OnTargetProgress(this, changed);
        }

        /// <summary>
        /// Progress of the last run, read back from the stored status and error.
        /// </summary>
        public void LoadLastScanStatus()
        {
            _progress = new ScanProgress((ScanStatus)LastStatus) { Error = (Errors)LastError };
            NotifyPropertyChanged("Progress");
        }

        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
