/*
 * Runs queued FSTraverser tasks under two limits, a total cap and a per-host cap. Enqueue puts a
 * traverser in its host's FIFO queue, marks the host as pending and resumes the worker. Execute
 * then wakes, starts as many queued traversers as both caps allow, drops hosts whose queues are
 * empty from the pending set, and pauses itself. OnScanTaskCompleted frees a slot and marks the
 * host pending again, so the next pass can start more. All shared state is guarded by _lock; the
 * RemoveQueuedTraversers overloads drop traversers that have not started yet and set their shares
 * back to Idle.
 */
using System;
using System.Collections.Generic;

using NLog;

using DLPCommon;


namespace DLPConsoleWPF.Core
{
    public class FSTraversersExecutor : AbstractTask
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Per-host FIFO of pending traversers with its own running count and cap. Dequeue would
        /// throw on an empty list, so Execute checks TasksToStart.Count first.
        /// </summary>
        private class TasksPerHost
        {
            private readonly List<FSTraverser> _tasksToStart = new List<FSTraverser>();
            public List<FSTraverser> TasksToStart
            {
                get { return _tasksToStart; }
            }
            public FSTraverser Dequeue()
            {
                FSTraverser traverser = _tasksToStart[0];
                _tasksToStart.RemoveAt(0);
                return traverser;
            }
            public void Enqueue(FSTraverser traverser)
            {
                _tasksToStart.Add(traverser);
            }

            /// <summary>
            /// Copied from MaxTasksPerHost when the host entry is created, so later changes to
            /// MaxTasksPerHost leave existing hosts unchanged.
            /// </summary>
            private int _maxAllowed = 0;
            public int MaxAllowed { get { return _maxAllowed; } set { _maxAllowed = value; } }

            private int _currentlyExecuting = 0;
            public int CurrentlyExecuting { get { return _currentlyExecuting; } set { _currentlyExecuting = value; } }

            public void Remove(List<FSTraverser> tasksToRemove)
            {
                tasksToRemove.ForEach(t => _tasksToStart.Remove(t));
            }
        }

        private readonly object _lock = new object();    
        /// <summary>
        /// Acts as a set of hosts that may have work to start; each key equals its value.
        /// </summary>
        private readonly Dictionary<String, String> _hostsToProcess = new Dictionary<String, String>();
        private readonly Dictionary<String, TasksPerHost> _scanTasksByHost = new Dictionary<String, TasksPerHost>();

        /// <summary>
        /// Raised when a traverser starts and lowered in OnScanTaskCompleted.
        /// </summary>
        private int _totalTasksCurrentlyExecuting = 0;
        private int _totalTasksAllowed = 5;
        public int TotalTasksAllowed { get { return _totalTasksAllowed; } set { this._totalTasksAllowed = value; } }
        private int _maxTasksPerHost = 3;
        public int MaxTasksPerHost { get { return _maxTasksPerHost; } set { this._maxTasksPerHost = value; } }

        /// <summary>
        /// Both caps must have room. With the defaults of 5 total and 3 per host, a host already
        /// running 3 cannot start another, and once 5 run across all hosts nothing starts.
        /// </summary>
        private Boolean CanStartNewTask(TasksPerHost tasksPerHost)
        {
            return ((tasksPerHost.CurrentlyExecuting < tasksPerHost.MaxAllowed) && (_totalTasksCurrentlyExecuting < _totalTasksAllowed));
        }

        protected override void Execute()
        {
            CurrentStatus = Status.Running;
            logger.Info("FSTraversersExecutor started");

            while (true)
            {
                // Blocks while paused. The zero-timeout WaitOne then checks for shutdown without
                // blocking.
                PauseEvent.WaitOne();
                if (ShutdownEvent.WaitOne(0, false))
                    break;

                logger.Info("FSTraversersExecutor awaken");
                lock (_lock)
                {
                    List<String> hostNamesWithNoTasks = new List<String>();

                    foreach (var host in _hostsToProcess)
                    {
                        // Once the global cap is reached, the remaining hosts stay in
                        // _hostsToProcess for the next pass.
                        if (_totalTasksCurrentlyExecuting >= _totalTasksAllowed)
                            break;
                        TasksPerHost tasksPerHost;
                        if (_scanTasksByHost.TryGetValue(host.Key, out tasksPerHost))
                        {
                            while (CanStartNewTask(tasksPerHost) && tasksPerHost.TasksToStart.Count > 0)
                            {
                                // Counters are raised before Start. OnScanTaskCompleted needs
                                // _lock, so it cannot lower them until this pass releases the
                                // lock.
                                tasksPerHost.CurrentlyExecuting += 1;
                                _totalTasksCurrentlyExecuting += 1;
                                var tasks = tasksPerHost.Dequeue();
                                logger.Info("FSTraversersExecutor => executing FSTraverser {0}", tasks.Name);
                                tasks.Start(waitForStarted: true);
                            }
                            // A host whose tasks are held back by a cap stays pending; only a host
                            // with an empty queue is dropped.
                            if (tasksPerHost.TasksToStart.Count == 0)
                            {
                                hostNamesWithNoTasks.Add(host.Key);
                            }
                        }

                    }
                    // Removal is deferred until after the loop because a Dictionary cannot be
                    // changed while it is being enumerated.
                    hostNamesWithNoTasks.ForEach(h => _hostsToProcess.Remove(h));
                    logger.Info("FSTraversersExecutor done, pausing");
                    // Pause runs inside the lock. Enqueue and OnScanTaskCompleted call Resume
                    // under the same lock, so work added during this pass triggers another
                    // wake-up.
                    Pause();
                }
            }
            CurrentStatus = Status.Stopped;
            logger.Info("FSTraversersExecutor stopped");
        }

        /// <summary>
        /// Marks the share Queued, subscribes the completion handler, queues the traverser under
        /// its host name, creating the host entry on first use, and wakes the worker.
        /// </summary>
        public void Enqueue(FSTraverser fsTraverserTask)
        {
            lock (_lock)
            {
                fsTraverserTask.Share.ProfilingState = Share.ProfilingStates.Queued;                

                fsTraverserTask.OnCompleted += new FSTraverser.OnCompletedHanlder(OnScanTaskCompleted);

                String hostName = fsTraverserTask.Share.Host.Name;

                TasksPerHost tasksPerHost;
                if (!_scanTasksByHost.TryGetValue(hostName, out tasksPerHost))
                {
                    tasksPerHost = new TasksPerHost() { MaxAllowed = _maxTasksPerHost };
                    _scanTasksByHost[hostName] = tasksPerHost;
                }

                tasksPerHost.Enqueue(fsTraverserTask);
                if (!_hostsToProcess.ContainsKey(hostName))
                    _hostsToProcess.Add(hostName, hostName);

                Resume();
            }
        }

        /// <summary>
        /// Enqueue created the host entry for this traverser, so the indexer finds it. Re-marking
        /// the host lets its queued tasks use the freed slot.
        /// </summary>
        private void OnScanTaskCompleted(FSTraverser fsTraverserTask, AbstractTask.Status status, FSTraverser.Errors error)
        {
            lock (_lock)
            {
                String hostName = fsTraverserTask.Share.Host.Name;
                TasksPerHost tasksPerHost = _scanTasksByHost[hostName];
                tasksPerHost.CurrentlyExecuting -= 1;
                _totalTasksCurrentlyExecuting -= 1;
                if (!_hostsToProcess.ContainsKey(hostName))
                    _hostsToProcess.Add(hostName, hostName);

                Resume();
            }
        }

        /// <summary>
        /// Only queued traversers whose Share is this exact instance are dropped; running ones are
        /// not affected. Matches are collected first because the list cannot change while it is
        /// enumerated.
        /// </summary>
        public void RemoveQueuedTraversers(Share share)
        {
            lock (_lock)
            {
                if (_scanTasksByHost.ContainsKey(share.Host.Name))
                {
                    var tasks = _scanTasksByHost[share.Host.Name].TasksToStart;
                    var removed = new List<FSTraverser>();
                    foreach (var task in tasks)
                    {
                        if (task.Share == share)
                        {
                            task.Share.ProfilingState = Share.ProfilingStates.Idle;
                            removed.Add(task);
                        }
                    }
                    _scanTasksByHost[share.Host.Name].Remove(removed);
                }
            }
        }

        /// <summary>
        /// A null host or a host with no entry is ignored. The host's whole queue is reset to Idle
        /// and cleared.
        /// </summary>
        public void RemoveQueuedTraversers(Host host)
        {
            lock (_lock)
            {
                if (host != null && _scanTasksByHost.ContainsKey(host.Name))
                {
                    var tasks = _scanTasksByHost[host.Name].TasksToStart;
                    foreach (var task in tasks)
                    {
                        task.Share.ProfilingState = Share.ProfilingStates.Idle;
                    }
                    _scanTasksByHost[host.Name].TasksToStart.Clear();
                }
            }
        }

        /// <summary>
        /// Clearing each list during the loop works because the dictionary itself is not modified.
        /// Hosts left in _hostsToProcess are dropped on the next pass, when their queues are found
        /// empty.
        /// </summary>
        public void RemoveQueuedTraversers()
        {
            lock (_lock)
            {
                foreach (var pair in _scanTasksByHost)
                {
                    var tasks = pair.Value.TasksToStart;
                    var hostName = pair.Key;
                    foreach (var task in tasks)
                    {
                        task.Share.ProfilingState = Share.ProfilingStates.Idle;
                    }
                    _scanTasksByHost[hostName].TasksToStart.Clear();
                }
            }
        }


    }
}
