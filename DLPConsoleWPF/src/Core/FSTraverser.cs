/*
 * Background task that walks a share's directory tree and passes each file and directory to
 * callbacks set by the caller. Execute first checks that the host is reachable and the path
 * accessible, then impersonates the host's stored credentials so that FSTreeWalker reads with
 * those rights. Before each visited entry it honours AbstractTask's PauseEvent and ShutdownEvent,
 * turning a shutdown into an FSTreeWalkerAbortedException that unwinds the walk. Each caught
 * outcome sets CurrentStatus and makes one OnCompleted call with an Errors value, then
 * CompletedEvent is set. Share must be assigned before the task runs, or the first dereference
 * lands in the generic catch with Status.Error.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using NLog;
using ZetaLongPaths;
using DLPCommon;
using DLPConsoleWPF.Properties;

namespace DLPConsoleWPF.Core
{
    public class FSTraverser : AbstractTask
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Only the SmbPortClosedException and PathNotAccessibleException catches report Offline
        /// and AccessDenied; every other ending reports NoError, even with status Error.
        /// </summary>
        public enum Errors
        {
            NoError,
            AccessDenied,
            Offline
        }

        public delegate void OnFileHandler(ZlpFileInfo file);
        public delegate void OnDirectoryHandler(ZlpDirectoryInfo dir);
        public delegate void OnCompletedHanlder(FSTraverser traverser, Status status, Errors error);

        private readonly string _path;

        /// <summary>
        /// These are plain delegate properties, not events, and they are invoked on the task's own
        /// thread during the walk.
        /// </summary>
        public OnFileHandler OnFile { get; set; }
        public OnDirectoryHandler OnDirectory { get; set; }
        public event OnCompletedHanlder OnCompleted;

        public FSTraverser(string path)
        {
            _path = path;
            Name = "Files counter for " + path;
        }

        public Share Share { get; set; }

        #region AbstractTask implementation

        protected override void Execute()
        {
            try
            {
                CurrentStatus = Status.Running;
                Share.ProfilingState = Share.ProfilingStates.Running;

                // The timeout settings are multiplied by 1000 before being passed, so 5 becomes
                // 5000. A null address makes the calls below fall back to the host name.
                var targetIp = AccessCheck.CheckOffline(Share.Host.Name, Settings.Default.CheckOfflineTimeout * 1000);
                var pathsToCheck = new List<string> { _path };
                AccessCheck.CheckAccessDenied(pathsToCheck, targetIp != null ? targetIp.ToString() : Share.Host.Name,
                    Share.Host.GetUser(), Share.Host.GetPassword(), Settings.Default.CheckAccessDeniedTimeout * 1000);

                // The using block disposes the impersonator after the walk, including when the
                // walk throws.
                using (var impersonator = new Impersonator())
                {
                    impersonator.Impersonate(targetIp != null ? targetIp.ToString() : Share.Host.Name,
                        Share.Host.GetUser(), Share.Host.GetPassword());
                    var tw = new FSTreeWalker();
                    tw.OnFile = delegate(ZlpFileInfo o)
                    {
                        // WaitOne blocks for as long as the task is paused, while WaitOne(0) only
                        // polls, so a shutdown requested during a pause is seen only after
                        // PauseEvent is signalled.
                        PauseEvent.WaitOne();
                        if (ShutdownEvent.WaitOne(0))
                        {
                            // Throwing from inside the callback is what stops FSTreeWalker partway
                            // through the tree.
                            throw new FSTreeWalkerAbortedException(o.FullName);
                        }
                        if (OnFile != null)
                        {
                            OnFile(o);
                        }
                    };
                    tw.OnDirectory = delegate(ZlpDirectoryInfo d)
                    {
                        PauseEvent.WaitOne();
                        if (ShutdownEvent.WaitOne(0))
                        {
                            throw new FSTreeWalkerAbortedException(d.FullName);
                        }
                        if (OnDirectory != null)
                        {
                            OnDirectory(d);
                        }
                    };
                    tw.Execute(_path);
                    // Completed is reached only when the walk returns normally.
                    CurrentStatus = Status.Completed;
                    if (OnCompleted != null)
                    {
                        OnCompleted(this, CurrentStatus, Errors.NoError);
                    }
                }
            }
            catch (SmbPortClosedException)
            {
                logger.Warn("FSTraverser task aborted: samba port is closed");
                // Offline and access failures end as Aborted, while shutdown and unexpected errors
                // end as Error.
                CurrentStatus = Status.Aborted;
                if (OnCompleted != null)
                {
                    OnCompleted(this, CurrentStatus, Errors.Offline);
                }
            }
            catch (PathNotAccessibleException e)
            {
                logger.Error("FSTraverser task aborted: path '{0}' is not accessible: {1}", e.Path, e.Message);
                CurrentStatus = Status.Aborted;
                if (OnCompleted != null)
                {
                    OnCompleted(this, CurrentStatus, Errors.AccessDenied);
                }
            }
            catch (FSTreeWalkerAbortedException ex)
            {
                logger.Info(string.Format("FSTraverser task aborted: FSTreeWalker has been aborted on object: {0}", ex.Message));
                // A shutdown requested by the user is reported as Status.Error with
                // Errors.NoError.
                CurrentStatus = Status.Error;
                if (OnCompleted != null)
                {
                    OnCompleted(this, CurrentStatus, Errors.NoError);
                }
            }
            catch (ThreadAbortException ex)
            {
                logger.Error(string.Format("FSTraverser was terminated during processing object: {0}", ex.Message));
                // The runtime re-raises ThreadAbortException at the end of this catch unless
                // Thread.ResetAbort is called, so CompletedEvent.Set below is not reached on this
                // path.
                CurrentStatus = Status.Error;
                if (OnCompleted != null)
                {
                    OnCompleted(this, CurrentStatus, Errors.NoError);
                }
            }
            catch (Exception ex)
            {
                logger.Error(string.Format("FSTraverser task aborted: Unhandled exception during processing object: {0}", ex.Message));
                CurrentStatus = Status.Error;
                if (OnCompleted != null)
                {
                    OnCompleted(this, CurrentStatus, Errors.NoError);
                }
            }
            // CompletedEvent is set after the OnCompleted handlers have run, so anything waiting
            // on it sees completion only after the handlers are done.
            CompletedEvent.Set();
        }

        internal void ClearEventHandlers()
        {
            // The event field is null when no handler is attached, so at least one subscriber must
            // exist here; removing each delegate in turn leaves OnCompleted empty.
            foreach (Delegate eh in OnCompleted.GetInvocationList())
            {
                OnCompleted -= (OnCompletedHanlder) eh;
            }
        }

        #endregion AbstractTask implementation
    }
}
