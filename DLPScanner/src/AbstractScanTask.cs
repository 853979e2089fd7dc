namespace DLPScanner
{
    using DLPCommon;

    /// <summary>
    /// Base class for all scanning tasks.
    /// </summary>
    public class AbstractScanTask : AbstractTask
    {
        /// <summary>
        /// Current scanning status
        /// </summary>
        public ScanProgress CurrentProgress => _currentProgress;
        /// <summary>
        /// Starts as a fresh progress object, so CurrentProgress is not null before any scan
        /// begins.
        /// </summary>
        protected ScanProgress _currentProgress = new ScanProgress();
    }
}
