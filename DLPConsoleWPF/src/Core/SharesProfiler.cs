/*
 * Profiles network shares by running one FSTraverser per share on a shared executor that is
 * created on first use, tallying file counts and sizes into each share's profile by document
 * category. The singleton's _traversers list, guarded by its own lock, records active traversals;
 * it blocks duplicate profiling of a share and drives the completion callbacks. StartProfiling
 * resets a share's profile, wires the file, directory and completion handlers, then enqueues the
 * traverser. Each completion updates the host state from the traversal error, removes the
 * traverser, and fires OnCompleted once the list is empty. The StopProfiling overloads drop queued
 * work and stop running traversers for one share, one host or everything.
 */
using System.Collections.Generic;
using System.Linq;
using DLPCommon;
using DLPConsoleWPF.Common;
using ZetaLongPaths;

namespace DLPConsoleWPF.Core
{
    /*
     * A shareProfiler uses a FSTraverser to traverse a share and as a result builds a shareProfile
     */

    public class SharesProfiler
    {
        /// <summary>
        /// Raised for each finished traversal, with a flag saying whether its status was Succeeded.
        /// </summary>
        public delegate void OnShareCompletedHandler(Share share, bool success);
        public event OnShareCompletedHandler OnShareCompleted;

        public delegate void OnCompletedHanlder(bool success);
        /// <summary>
        /// Invoked when the last active traverser completes, reporting only that final traverser's
        /// success rather than an aggregate over all shares.
        /// </summary>
        public OnCompletedHanlder OnCompleted { set; get; }

        private readonly List<FSTraverser> _traversers = new List<FSTraverser>();
        /// <summary>
        /// Created on the first StartProfiling and discarded by the parameterless StopProfiling, so
        /// a later start builds a fresh executor.
        /// </summary>
        private FSTraversersExecutor _executor;

        private static readonly SharesProfiler _instance = new SharesProfiler();
        public static SharesProfiler Instance
        {
            get { return _instance; }
        }

        public void StartProfiling(Share share)
        {
            // The host is marked online before the duplicate check, so even a repeated request for
            // a share already being profiled sets this state.
            DLPNetworkModel.Instance.UpdateHostState(share.Host, HostStates.Online);

            // If already profiling, return
            lock (_traversers)
            {
                if (_traversers.FirstOrDefault(t => t.Share == share) != null)
                {
                    return;
                }

                if (_executor == null)
                {
                    _executor = new FSTraversersExecutor();
                    _executor.Start(true);
                }

                var documentCategories =
                    DocumentCategory.FromSettings(LocalStoredConfig.Instance.Categories);

                // Clearing and reseeding the results with one entry per configured category means
                // a restart discards earlier totals; the categories are read from stored settings
                // on every start.
                share.Profile.Clear();
                share.Profile.StartTime = System.DateTime.Now;
                documentCategories.ForEach(
                    dc => share.Profile.ProfilingResults.Add(new ShareProfile.CategoryResults(dc))
                    );

                FSTraverser traverser;
                traverser = new FSTraverser(share.UncPath);
                traverser.Share = share;

                traverser.OnFile = o =>
                                 {
                                     var isProfilingDocumentFound = false;
                                     decimal size = 0;
                                     // Extensions are compared in lower case, so a file ending in
                                     // .PDF matches a category entry ".pdf". A file whose
                                     // extension belongs to several categories is counted in each
                                     // of them, but it is reported only once as a profiling
                                     // document, with the first matching category's running size.
                                     // Files that match no category go to the non-profiling
                                     // handler with their own length.
                                     foreach (
                                         var c in
                                             share.Profile.ProfilingResults.Where(
                                                 c =>
                                                 c.DocumentCategory.Extensions.Any(
                                                     extension => (o.Extension.ToLower() == extension.ToLower()))))
                                     {
                                         c.DocumentsCount += 1;
                                         c.DocumentsSize += o.GetLength();
                                         if (!isProfilingDocumentFound)
                                         {
                                             isProfilingDocumentFound = true;
                                             size = c.DocumentsSize;
                                         }
                                     }
                                     if (isProfilingDocumentFound)
                                     {
                                         share.Profile.OnProfilingDocumentFound(o, size);
                                     }
                                     else
                                     {
                                         share.Profile.OnNonProfilingDocumentFound(o, o.GetLength());
                                     }
                                 };

                traverser.OnDirectory = d => share.Profile.OnFolderProcessed(d);

                traverser.OnCompleted += (t, s, e) =>
                    {
                        // The share returns to Idle before any callback runs, so subscribers to
                        // OnShareCompleted already see it idle.
                        t.Share.ProfilingState = Share.ProfilingStates.Idle;

                        if (OnShareCompleted != null)
                        {
                            OnShareCompleted(t.Share, s == AbstractTask.Status.Succeeded);
                        }

                        // The host state changes only when needed: Offline is set unless the host
                        // is already offline, and AccessDenied is not applied to a host already
                        // marked offline or denied.
                        if (e == FSTraverser.Errors.Offline)
                        {
                            // check current state
                            if (!t.Share.Host.IsHostOffline)
                            {
                                DLPNetworkModel.Instance.UpdateHostState(t.Share.Host, HostStates.Offline);
                            }
                        }
                        else if (e == FSTraverser.Errors.AccessDenied)
                        {
                            if (!t.Share.Host.IsAccessDenied && !t.Share.Host.IsHostOffline)
                            {
                                DLPNetworkModel.Instance.UpdateHostState(t.Share.Host, HostStates.AccessDenied);
                            }
                        }

                        lock (_traversers)
                        {
                            _traversers.Remove(t);
                            t.ClearEventHandlers();

                            // The callback runs only when no traverser remains, so with several
                            // shares in progress it fires once, after the last one finishes.
                            if (_traversers.Count == 0 && OnCompleted != null)
                            {
                                OnCompleted(s == AbstractTask.Status.Succeeded);
                            }
                        }
                    };

                _traversers.Add(traverser);
                _executor.Enqueue(traverser);
            }
        }

        public bool IsRunning
        {
            get
            {
                lock (_traversers)
                {
                    return _traversers.Count != 0;
                }
            }
        }

        public void StopProfiling(Share share)
        {
            lock (_traversers)
            {
                if (_executor != null)
                {
                    // Queued traversers for the share are dropped first, so none of them starts
                    // after the running one has been stopped.
                    _executor.RemoveQueuedTraversers(share);
                }
                foreach (var t in _traversers)
                {
                    if (t.Share == share)
                    {
                        t.Stop(-1);
                        // Each stop waits at most 100 ms before terminating the traverser by
                        // force. The break right after the removal keeps the foreach from
                        // continuing over the modified list.
                        var stopped = t.WaitForCompleted(100);
                        if (!stopped)
                        {
                            t.Terminate();
                        }
                        _traversers.Remove(t);
                        break;
                    }
                }
            }
        }

        public void StopProfiling(Host host)
        {
            lock (_traversers)
            {
                if (_executor != null)
                {
                    _executor.RemoveQueuedTraversers(host);
                }
                // Matching traversers are collected and all signalled to stop before any wait, so
                // one host's traversals wind down together and the removal happens outside the
                // first enumeration.
                var removedTraversers = new List<FSTraverser>();
                foreach (var t in _traversers)
                {
                    if (t.Share.Host == host)
                    {
                        removedTraversers.Add(t);
                        t.Stop(-1);
                    }
                }

                foreach (var t in removedTraversers)
                {
                    var stopped = t.WaitForCompleted(100);

                    if (!stopped)
                    {
                        t.Terminate();
                    }
                    _traversers.Remove(t);
                }
            }
        }

        public void StopProfiling()
        {
            lock (_traversers)
            {
                if (_executor != null)
                {
                    _executor.RemoveQueuedTraversers();
                    _executor.Stop(-1);
                    _executor = null;
                }

                // All traversers are signalled first and waited on afterwards, with each wait
                // capped at 100 ms before termination, and the list is then emptied in one step.
                foreach (var t in _traversers)
                {
                    t.Stop(-1);
                }

                foreach (var t in _traversers)
                {
                    var stopped = t.WaitForCompleted(100);
                    if (!stopped)
                    {
                        t.Terminate();
                    }
                }

                _traversers.Clear();
            }
        }
    }
}
