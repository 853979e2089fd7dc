using System;
using System.Text;
using System.Threading;
using NLog;

namespace DLPCommon
{
    /**
     * Base task that can be executed in a background
     */
    public class AbstractTask
    {
        #region Abstract functions
        /**
         * Delegate function definition for task
         */
        public delegate void OnAction();
        #endregion

        /**
         * Task status values
         */
        public enum Status
        {
            Stopped = 0,
            Working = 1,
            Paused = 2,
            Completed = 3,
            Error = 4,
            Running = Working,
            Queued = Stopped,
            Terminated = Stopped,
            Aborted = Stopped,
            Failed = Error,
            Idle = Completed,
            Waiting = Completed,
            Succeeded = Completed
        }

        #region Data members
        /**
         * Logger
         */
        private static Logger logger = LogManager.GetCurrentClassLogger();

        /**
         * Background thread
         */
        private Thread _thread;

        /**
         * Task shutdown event, used to inform task to stop execution
         */
        protected ManualResetEvent ShutdownEvent = new ManualResetEvent(false);

        /**
         * Task pause event, used to pause task without shutting it down
         */
        protected ManualResetEvent PauseEvent = new ManualResetEvent(true);

        /**
         * Used to notify that task completed
         */
        protected ManualResetEvent CompletedEvent = new ManualResetEvent(false);

        /**
         * Used to nodify that thread has been started
         */
        protected ManualResetEvent StartedEvent = new ManualResetEvent(false);

        /**
         * Task status
         */
        private int _status;

        /**
         * Lock gard for starting/resuming the thread
         */
        private readonly object _threadAccessLock = new object();

        /**
         * Thread priority
         */
        private ThreadPriority _priority = ThreadPriority.Normal;
        #endregion

        #region Properties
        /**
         * Pause callback
         */
        public OnAction OnPause { get; set; }

        /**
         * Resume callback
         */
        public OnAction OnResume { get; set; }

        /**
         * Stop callback
         */
        public OnAction OnStop { get; set; }

        /**
         * Get current task status
         */
        public Status CurrentStatus
        {
            get
            {
                return (Status) _status;
            }

            protected set
            {
                Interlocked.Exchange(ref _status, (int) value);
            }
        }

        /**
         * Thread priority
         */
        public ThreadPriority Priority
        {
            get { return _priority; }
            set { _priority = value; }
        }
        #endregion

        #region Public functions
        /**
         * Start the task
         * @param waitForStarted Blocks the thread until the task is actually started
         */
        public void Start(bool waitForStarted)
        {
            logger.Debug(string.Format("starting task: {0}", GetTaskName()));
            lock (_threadAccessLock)
            {
                if (_thread == null || !_thread.IsAlive)
                {
                    _thread = new Thread(Run)
                    {
                        Priority = Priority,
                        Name = String.Format("{0}:{1}", this, GetTaskName())
                    };
                }

                // Start the thread if it's not started yet
                if (!_thread.IsAlive)
                {
                    ShutdownEvent.Reset();
                    CompletedEvent.Reset();
                    _thread.Start();
                }

                if (waitForStarted)
                {
                    StartedEvent.WaitOne();
                }
            }
        }

        /**
         * Pause the thread
         */
        public void Pause()
        {
            logger.Debug(string.Format("pausing task: {0}", GetTaskName()));
            if (CurrentStatus == Status.Working)
            {
                CurrentStatus = Status.Paused;
                OnPause?.Invoke();
                PauseEvent.Reset();
            }
        }

        /**
         * Resume the thread
         */
        public void Resume()
        {
            logger.Debug(string.Format("resuming task: {0}", GetTaskName()));
            if (CurrentStatus == Status.Paused)
            {
                CurrentStatus = Status.Working;
                OnResume?.Invoke();
            }
            PauseEvent.Set();
        }

        /**
         * Checks whether task is running
         */
        public bool IsRunning()
        {
            Thread thread = _thread;
            return thread != null && thread.IsAlive;
        }

        /**
         * Stop the thread and wait for the thread to finish
         * @param waitTimeout Millliseconds to wait for the thread to finish. Negative means no wait.
         */
        public bool Stop(int waitTimeout = -1)
        {
            logger.Debug(string.Format("canceling task: {0}", GetTaskName()));
            OnStop?.Invoke();
            ShutdownEvent.Set();
            PauseEvent.Set();
            StartedEvent.Reset();
            if (waitTimeout < 0) return true;
            lock (_threadAccessLock)
            {
                if (_thread != null && _thread.IsAlive)
                {
                    return _thread.Join(waitTimeout);
                }
            }
            return true;
        }

        /**
         * Forcely terminate the thread
         */
        public void Terminate()
        {
            logger.Debug(string.Format("terminating task: {0}", GetTaskName()));
            ShutdownEvent.Set();
            PauseEvent.Set();

            if (_thread != null)
            {
                _thread.Abort();
            }

            _thread = null;
            CurrentStatus = Status.Stopped;
        }

        /**
         * Wait for the task to complete.
         */
        public bool WaitForCompleted(int timeout = -1)
        {
            logger.Debug(string.Format("Waiting for completion of task {0}", GetTaskName()));
            bool result = CompletedEvent.WaitOne(timeout, false);
            logger.Debug(string.Format("Task {0} completed, status {1}", GetTaskName(), result));
            return result;
        }
        #endregion

        #region Thread function
        /**
         * Run in a background thread
         */
        private void Run()
        {
            StartedEvent.Set();
            Execute();
        }
        #endregion

        #region Protected functions
        /**
         * Execute function for do derive the task function
         */
        protected virtual void Execute()
        {
            throw new NotImplementedException("This method must be implemented by subclass");
        }
        #endregion

        #region Task identification strings support
        /**
         * Task identifier. Unique for each task
         */
        private int _id = -1;

        /**
         * Set unique task identifier
         */
        public int Id
        {
            get
            {
                return _id;
            }

            set
            {
                _id = value;
            }
        }
        
        /**
         * Task name
         */
        public string Name { get; set; }

        /**
         * Get the task string identifier (Id + Name)
         */
        public string GetTaskName()
        {
            StringBuilder sb = new StringBuilder();

            if (!string.IsNullOrEmpty(Name))
            {
                sb.Append(Name);
            }

            if (Id != -1)
            {
                sb.AppendFormat(", Id = {0}", Id);
            }

            return sb.ToString();
        }
        #endregion
    }
}
