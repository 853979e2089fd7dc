/*
 * Throttles scan-task startup per host and overall. Enqueue files each task under its host and
 * wakes the worker loop in Execute. Each pass of that loop starts queued tasks while both the
 * per-host and total running counts are under their limits. OnScanTaskCompleted lowers those
 * counts and wakes the loop again, so waiting tasks start as slots free up. All shared state is
 * read and changed only under _lock; RemoveScanTasks uses the same lock to pull a scan's tasks
 * that have not started yet.
 */
namespace DLPScanner
{
    using System.Collections.Generic;
    using DLPCommon;
    using NLog;

    public class ScanTasksExecutor : AbstractTask
    {
        // =============================================================================================================
        #region data members / properties
        // -------------------------------------------------------------------------------------------------------------
        private static Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Guards both dictionaries and every running counter, which Enqueue, completion callbacks
        /// and the worker loop touch from different threads.
        /// </summary>
        private readonly object _lock = new object();
        /// <summary>
        /// Counts tasks started but not yet reported complete, across all hosts.
        /// </summary>
        private int _totalTasksCurrentlyExecuting;

        /// <summary>
        /// Used as a set of hosts that may have startable work; key and value are both the host.
        /// </summary>
        private readonly Dictionary<string, string> _hostsToProcess = new Dictionary<string, string>();
        /// <summary>
        /// One entry per host ever enqueued; entries are never removed here, so completion
        /// callbacks can always find their host.
        /// </summary>
        private readonly Dictionary<string, TasksPerHost> _scanTasksByHost = new Dictionary<string, TasksPerHost>();

        //Next two variables limits scans executions
        //_totalTasksAllowed - limits total scans executions
        //_maxScanTasksPerHost - limits scan executions per host
        private int _totalTasksAllowed = 5;
        private int _maxScanTasksPerHost = 3;
        // -------------------------------------------------------------------------------------------------------------
        #endregion


        // =============================================================================================================
        #region private
        // -------------------------------------------------------------------------------------------------------------
        private class TasksPerHost
        {
            /// <summary>
            /// Tasks of this host that are waiting to start, in arrival order.
            /// </summary>
            private readonly Queue<ScanTask> _tasksToStart = new Queue<ScanTask>();
            private int _maxAllowed;
            private int _currentlyExecuting;

            public Queue<ScanTask> TasksToStart
            {
                get { return _tasksToStart; }
            }
            public int MaxAllowed
            {
                get { return _maxAllowed; }
                set { _maxAllowed = value; }
            }
            public int CurrentlyExecuting
            {
                get { return _currentlyExecuting; }
                set { _currentlyExecuting = value; }
            }
        }
        // -------------------------------------------------------------------------------------------------------------
        private bool CanStartNewTask(TasksPerHost tasksPerHost)
        {
            // Both limits must hold: with per-host limit 3 and total limit 5, a host running 2
            // tasks still cannot start one if 5 are already running overall.
            return tasksPerHost.CurrentlyExecuting < tasksPerHost.MaxAllowed &&
                   _totalTasksCurrentlyExecuting < _totalTasksAllowed;
        }
        // -------------------------------------------------------------------------------------------------------------
        #endregion


        // =============================================================================================================
        #region internals
        // =============================================================================================================
        #region private
        // -------------------------------------------------------------------------------------------------------------
        protected override void Execute()
        {
            CurrentStatus = Status.Running;

            logger.Info("ScanTasksExecutor started");
            while (true)
            {
                PauseEvent.WaitOne();
                // Zero timeout only polls for shutdown, so the loop never blocks here.
                if (ShutdownEvent.WaitOne(0,false))
                    break;

                logger.Info("ScanTasksExecutor awaken");

                lock (_lock)
                {
                    List<string> processed = new List<string>();
                    // With limits 5 and 3, host A with 4 queued and host B with 2, visited in that
                    // order: A starts 3, B starts 2. A keeps 1 queued and stays in the set, and B
                    // is dropped.
                    foreach (var hostsToProcess in _hostsToProcess)
                    {
                        // Once the total limit is reached no host can start anything, so the rest
                        // of the hosts are skipped but stay in the set.
                        if (_totalTasksCurrentlyExecuting >= _totalTasksAllowed)
                            break;

                        TasksPerHost tasksPerHost;
                        if (!_scanTasksByHost.TryGetValue(hostsToProcess.Key, out tasksPerHost))
                            continue;

                        while (CanStartNewTask(tasksPerHost) && tasksPerHost.TasksToStart.Count > 0)
                        {
                            // Counts are raised before Start so a fast completion callback
                            // decrements values that already include this task.
                            tasksPerHost.CurrentlyExecuting++;
                            _totalTasksCurrentlyExecuting++;

                            var scanTask = tasksPerHost.TasksToStart.Dequeue();

                            logger.Info("ScanTasksExecutor => executing ScanTask {0}", scanTask.Name);

                            scanTask.Start(true);
                        }

                        // Hosts blocked only by a limit keep their entry; a later completion
                        // re-adds the host anyway.
                        if (tasksPerHost.TasksToStart.Count == 0)
                            processed.Add(hostsToProcess.Key);
                    }

                    // Removal happens after the loop because a dictionary cannot be changed while
                    // it is being enumerated.
                    processed.ForEach(h => _hostsToProcess.Remove(h));

                    logger.Info("ScanTasksExecutor done, pausing");
                    Pause();
                }
            }
            logger.Info("ScanTasksExecutor stopped");
        }
        // -------------------------------------------------------------------------------------------------------------
        #endregion
        // =============================================================================================================


        // -------------------------------------------------------------------------------------------------------------
        public void Enqueue(ScanTask scanTask)
        {
            lock (_lock)
            {
                scanTask.CurrentProgress.IsQueued = true;
                // Lets this executor free the task's slots when it finishes.
                scanTask.OnScanTaskCompleted = OnScanTaskCompleted;

                TasksPerHost tasksPerHost;
                if (!_scanTasksByHost.TryGetValue(scanTask.Host, out tasksPerHost))
                {
                    // The per-host limit is copied when a host is first seen, so later changes to
                    // MaxScanTasksPerHost do not reach existing hosts.
                    tasksPerHost = new TasksPerHost { MaxAllowed = _maxScanTasksPerHost};
                    _scanTasksByHost[scanTask.Host] = tasksPerHost;
                }
                
                tasksPerHost.TasksToStart.Enqueue(scanTask);

                if (!_hostsToProcess.ContainsKey(scanTask.Host))
                    _hostsToProcess.Add(scanTask.Host, scanTask.Host);

                // Wakes the worker loop so the new task can start if slots are free.
                Resume();
            }
        }
        // -------------------------------------------------------------------------------------------------------------
        private void OnScanTaskCompleted(ScanTask scanTask)
        {
            lock (_lock)
            {
                TasksPerHost tasksPerHost = _scanTasksByHost[scanTask.Host];
                // Frees the slots so the next pass can start another task for this host or any
                // other.
                tasksPerHost.CurrentlyExecuting--;
                _totalTasksCurrentlyExecuting--;

                // Marks the host for another look, since it may still have queued tasks that were
                // held back by the per-host limit.
                if (!_hostsToProcess.ContainsKey(scanTask.Host))
                    _hostsToProcess.Add(scanTask.Host, scanTask.Host);

                Resume();
            }
        }
        // -------------------------------------------------------------------------------------------------------------
        #endregion


        // -------------------------------------------------------------------------------------------------------------
        public int TotalTasksAllowed
        {
            get { return _totalTasksAllowed; }
            set { _totalTasksAllowed = value; }
        }
        public int MaxScanTasksPerHost
        {
            get { return _maxScanTasksPerHost; }
            set { _maxScanTasksPerHost = value; }
        }


        // -------------------------------------------------------------------------------------------------------------
        public void RemoveScanTasks(Scan scan)
        {
            lock (_lock)
            {
                // Rebuilds each host's waiting queue without the given scan's tasks; running tasks
                // are not touched.
                foreach (var tph in _scanTasksByHost.Values)
                {
                    Queue<ScanTask> queue = tph.TasksToStart;

                    ScanTask lastTask = null;
                    int count = queue.Count;
                    // Each of the original count items is taken once from the front; kept tasks go
                    // to the back, so after count steps the survivors are back in their first
                    // order.
                    for (int retrieved = 0; retrieved < count; retrieved++)
                    {
                        var task = queue.Dequeue();
                        // Dropped tasks are marked not queued so their progress no longer shows
                        // them waiting.
                        if (task.Scan == scan)
                        {
                            task.CurrentProgress.IsQueued = false;
                            continue;
                        }

                        // Remembers the first surviving task as the one that should end up at the
                        // head.
                        if(lastTask == null)
                            lastTask = task;

                        queue.Enqueue(task);
                    }

                    // Rotates until that first survivor leads, keeping the original start order.
                    if(queue.Count != 0 && lastTask != null)
                    {
                        while (queue.Peek() != lastTask)
                            queue.Enqueue(queue.Dequeue());
                    }
                }
            }
        }
        // -------------------------------------------------------------------------------------------------------------
    }
}
