namespace DLPScanner
{
    using System;
    using System.Text;
    using ZetaLongPaths;
    using System.Collections.Generic;
    using NLog;
    using System.Threading;
    using DLPCommon;

    public class FilesCounterTask : AbstractScanTask
    {
        private readonly List<String> _excludeExtensions;
        private readonly ExtraScanOptions _extraScanOptions;

        private static Logger logger = LogManager.GetCurrentClassLogger();
        private List<String> _pathList = new List<String>();

        /// <summary>
        /// Occurs for each processed file.
        /// </summary>
        public FSTreeWalker.OnFileHandler OnFile { get; set; }

        /// <summary>
        /// Delegate definition to handle OnCompleted event
        /// </summary>
        /// <param name="success">Indicates if the counting process was successfully completed or cancelled</param>
        public delegate void OnCompletedHanlder(bool success);

        /// <summary>
        /// Occurs when counting is completed.
        /// </summary>
        public OnCompletedHanlder OnCompleted { get; set; }

        /// <summary>
        /// Constructor for one-path FilesCounterTask. Sets current path, excluded extensions, name for current FilesCounterTask
        /// </summary>
        /// <param name="path">Path to count files in</param>
        /// <param name="excludeExtensions">List of extensions that shouldn't be counted</param>
        public FilesCounterTask(string path, List<string> excludeExtensions, ExtraScanOptions extraScanOptions)
        {
            _pathList.Add(path);
            _excludeExtensions = excludeExtensions;
            _extraScanOptions = extraScanOptions;
            // Unlike the list constructor, this one leaves Priority at its default.
            Name = "Files counter for " + path;
        }

        /// <summary>
        /// Constructor for multiple-path FilesCounterTask. Sets current paths, excluded extensions, name for current FilesCounterTask
        /// </summary>
        /// <param name="pathList">Paths to count files in</param>
        /// <param name="excludeExtensions">List of extensions that shouldn't be counted</param>
        public FilesCounterTask(List<String> pathList, List<string> excludeExtensions, ExtraScanOptions extraScanOptions)
        {
            // Only this constructor lowers the priority to Lowest.
            Priority = ThreadPriority.Lowest;
            _pathList.AddRange(pathList);
            _excludeExtensions = excludeExtensions;
            _extraScanOptions = extraScanOptions;
            StringBuilder nameBuilder = new StringBuilder();
            nameBuilder.Append("Files counter for ");
            foreach (var item in _pathList)
            {
                nameBuilder.Append(item);
                // Puts a comma between paths but not after the last, e.g. "Files counter for C:\a,
                // D:\b".
                if (_pathList.Count > 1 && _pathList.IndexOf(item) != _pathList.Count - 1)
                {
                    nameBuilder.Append(", ");
                }
            }
            Name = nameBuilder.ToString();
        }

        /// <summary>
        /// Counts all files in specified paths and excludes the files with the specified extensions 
        /// </summary>
        protected override void Execute()
        {
            // CompletedEvent is set after every outcome, so waiters are released on success,
            // shutdown or error.
            try
            {
                // Running is set before the walk so observers see the task active during counting.
                CurrentStatus = Status.Running;
                FSTreeWalker fSTreeWalker = new FSTreeWalker
                {
                    OnFile = delegate (ZlpFileInfo f)
                    {
                        // Blocks while paused, then polls shutdown without waiting. The exception
                        // unwinds the walk to the catch below, which reports false.
                        PauseEvent.WaitOne(Timeout.Infinite);
                        if (ShutdownEvent.WaitOne(0))
                        {
                            throw new FSTreeWalkerAbortedException(f.Name);
                        }
                        if (OnFile != null)
                        {
                            OnFile(f);
                        }
                    },
                    OnDirectory = delegate (ZlpDirectoryInfo d)
                    {
                        // The same check per folder, so a shutdown is noticed even in folders that
                        // hold no files.
                        PauseEvent.WaitOne(Timeout.Infinite);
                        if (ShutdownEvent.WaitOne(0))
                        {
                            throw new FSTreeWalkerAbortedException(d.Name);
                        }
                    }
                };

                // Exclusions and options must be set before the paths are walked.
                fSTreeWalker.SetExcludeExtensions(_excludeExtensions);
                fSTreeWalker.SetExtraScanOptions(_extraScanOptions);
                // Paths are walked one after another on this thread. An abort in any path stops
                // the rest.
                _pathList.ForEach(fSTreeWalker.Execute);

                // report the task is completed
                if (OnCompleted != null)
                {
                    // Reported before the status becomes Idle, so the handler still sees Running.
                    OnCompleted(true);
                }

                CurrentStatus = Status.Idle;
            }
            catch (FSTreeWalkerAbortedException ex)
            {
                logger.Info(string.Format("FSTreeWalker has been aborted on object: {0}", ex.Message));
                // report the task is aborted due to FSTreeWalker
                if (OnCompleted != null)
                {
                    OnCompleted(false);
                }
                // An abort leaves the task Paused rather than Idle.
                CurrentStatus = Status.Paused;
            }
            catch (System.Exception ex)
            {
                // Any other error also reports false and pauses, with only the message logged.
                logger.Error(string.Format("FSTreeWalker has been aborted: {0}", ex.Message));
                // report the task is aborted because of unexpected error
                if (OnCompleted != null)
                {
                    OnCompleted(false);
                }
                CurrentStatus = Status.Paused;
            }

            // report the task is completed
            CompletedEvent.Set();
        }
    }
}
