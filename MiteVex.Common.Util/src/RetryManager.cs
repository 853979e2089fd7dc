using System;
using MiteVex.Common.Util.Enumerations;
using System.Threading;
using MiteVex.Common.Exceptions;
using log4net;

namespace MiteVex.Common.Util
{
    /// <summary>
    /// Class that manages retry logic with ability to customize initial and 
    /// reoccurring actions.
    /// </summary>
    public class RetryManager :
        IDisposable
    {
        #region Constants
        private const int kDefaultMinimumRetryInterval = 500; // milliseconds
        private const int kDefaultMaximumRetryInterval = 300000; // 5 minutes
        private const int kDefaultPeriodicInterval = 300000; // 5 minutes
        /// <summary>
        /// With a factor of 1 the retry wait never grows past the minimum.
        /// </summary>
        private const int kDefaultScaleFactor = 1; // initially no back off
        #endregion // Constants

        #region Fields
        private Timer timer;
        private RetryManagerState state = RetryManagerState.kCreated;
        private int retryInterval;
        private int minimumRetryInterval = kDefaultMinimumRetryInterval;
        private int maximumRetryInterval = kDefaultMaximumRetryInterval;
        private int periodicInterval = kDefaultPeriodicInterval;
        private int scaleFactor = kDefaultScaleFactor;
        private bool restartInInitialState = false;
        private InitialRetryManagerDelegate initialRetryManagerDelegate = null;
        private PeriodicRetryManagerDelegate periodicRetryManagerDelegate = null;
        private static readonly ILog log = LogManager.GetLogger(typeof(RetryManager));
        private object tokenLock = new object();
        private bool token = false;
        private bool succeeded = false;
        private bool disposed = false;
        #endregion //Fields

        #region Properties
        /// <summary>
        /// Gets the current RetryManagerState
        /// </summary>
        public RetryManagerState State
        {
            get
            {
                RetryManagerState ret = RetryManagerState.kCreated;
                // This lock matches the one in setState.
                lock (this)
                {
                    ret = state;
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets and sets the minimum retry interval
        /// </summary>
        public int MinimumRetryInterval
        {
            get { return minimumRetryInterval; }
            set { minimumRetryInterval = value; }
        }

        /// <summary>
        /// Gets and sets the maximum retry interval
        /// </summary>
        public int MaximumRetryInterval
        {
            get { return maximumRetryInterval; }
            set { maximumRetryInterval = value; }
        }

        /// <summary>
        /// Gets and sets the periodic interval
        /// </summary>
        public int PeriodicInterval
        {
            get { return periodicInterval; }
            set { periodicInterval = value; }
        }

        /// <summary>
        /// Gets and sets the scale factor interval
        /// </summary>
        public int ScaleFactor
        {
            get { return scaleFactor; }
            set { scaleFactor = value; }
        }

        /// <summary>
        /// Gets and sets whether the next time that Start() is called, RetryManager
        /// should go back to the initial state or not if already successful.
        /// Setting this to true will mean that you are assuming responsibility
        /// for resetting it to false.
        /// </summary>
        public bool RestartInInitialState
        {
            get { return restartInInitialState; }
            set { restartInInitialState = value; }
        }

        /// <summary>
        /// Gets and sets the InitialRetryManagerDelegate.
        /// </summary>
        public InitialRetryManagerDelegate InitialRetryManagerDelegate
        {
            get { return initialRetryManagerDelegate; }
            set { initialRetryManagerDelegate = value; }
        }

        /// <summary>
        /// Gets and sets the PeriodicRetryManagerDelegate.
        /// </summary>
        public PeriodicRetryManagerDelegate PeriodicRetryManagerDelegate
        {
            get { return periodicRetryManagerDelegate; }
            set { periodicRetryManagerDelegate = value; }
        }
        #endregion // Properties

        #region Private & Protected Methods & Callbacks
        /// <summary>
        /// Sets the RetryManagerState.  Updates both state and succeeded
        /// members atomically, making them thread safe.
        /// </summary>
        private void setState(RetryManagerState newState, bool succeeded)
        {
            // State and succeeded are written under one lock, so a reader holding the same lock
            // never sees one updated without the other.
            lock (this)
            {
                state = newState;
                this.succeeded = succeeded;
            }
        }

        /// <summary>
        /// Timer callback for initial state
        /// </summary>
        private void initialCallback(object o)
        {
            bool enter = false;

            // Lock, Enter, and Unlock
            lock (tokenLock)
            {
                // Once disposed, pending ticks no longer run the initial action.
                if (!disposed && !token)
                {
                    token = true;
                    enter = true;
                }
            }

            if (enter)
            {
                RetryManagerOperationResult result =
                    initialRetryManagerDelegate.Invoke();
                if (result == RetryManagerOperationResult.kSuccess)
                {
                    lock (tokenLock)
                    {
                        // A Stop or Dispose that came first leaves the manager stopped.
                        if (!disposed && State != RetryManagerState.kStopped)
                        {
                            setState(RetryManagerState.kRunning, true);

                            // On success the backoff timer is replaced. The periodic action first runs
                            // after one full PeriodicInterval, not at once.
                            if (timer != null)
                            {
                                timer.Dispose();
                            }

                            timer = null;

                            // With no periodic delegate, nothing is scheduled after success.
                            if (this.PeriodicRetryManagerDelegate != null)
                            {
                                TimerCallback cb = new
                                    TimerCallback(this.periodicCallback);
                                timer = new Timer(cb, null,
                                    PeriodicInterval, PeriodicInterval);
                            }
                        }
                    }
                }
                else
                {
                    // retryInterval is 0 after Start, so the first failure sets the wait to
                    // MinimumRetryInterval instead of multiplying zero.
                    if (retryInterval < MinimumRetryInterval)
                    {
                        retryInterval = MinimumRetryInterval;
                    }
                    else
                    {
                        // Each further failure multiplies the wait by ScaleFactor and caps it at
                        // MaximumRetryInterval. With a factor of 2 and the defaults the waits are
                        // 500, 1000, 2000 ms and so on, up to 300000 ms. With the default factor
                        // of 1 the wait stays at 500 ms.
                        retryInterval *= ScaleFactor;
                        if (retryInterval > MaximumRetryInterval)
                        {
                            retryInterval = MaximumRetryInterval;
                        }
                    }

                    lock (tokenLock)
                    {
                        if (timer != null)
                        {
                            // The next attempt is due after retryInterval. The doubled period gives a
                            // later tick in case that one is skipped by the token guard.
                            timer.Change(retryInterval, 2 * retryInterval);
                        }
                    }
                }
            }

            // Lock, Enter, and Unlock
            if (enter)
            {
                lock (tokenLock)
                {
                    token = false;
                }
            }
        }

        /// <summary>
        /// Timer callback for periodic state
        /// </summary>
        private void periodicCallback(object o)
        {
            if (this.PeriodicRetryManagerDelegate != null)
            {
                bool enter = false;
                lock (tokenLock)
                {
                    if (!token)
                    {
                        token = true;
                        enter = true;
                    }
                }

                if (enter)
                {
                    this.PeriodicRetryManagerDelegate.Invoke();

                    lock (tokenLock)
                    {
                        token = false;
                    }
                }
            }
        }
        #endregion // Private Methods & Callbacks

        #region Public Methods
        /// <summary>
        /// Initializes the RetryManager.
        /// </summary>
        public void Initialize()
        {
            // Like Start, this only logs an unexpected state and goes on.
            if (State != RetryManagerState.kCreated)
            {
                log.InfoFormat("Initialize(): State == {0}", State.ToString());
            }
            setState(RetryManagerState.kStopped, false);
        }

        /// <summary>
        /// Starts the RetryManager at the initial state.  If it is restarted
        /// and succeeded is set, then (unless the RestartInInitialState is false),
        /// retry logic will be restarted at the initial state.
        /// </summary>
        public void Start()
        {
            // A call in the wrong state is only logged. The start still goes ahead.
            if (State != RetryManagerState.kStopped)
            {
                log.InfoFormat("Start(): State == {0}", State.ToString());
            }

            if (timer != null)
            {
                timer.Dispose();
                timer = null;
            }

            TimerCallback tcb = null;
            // Stop clears succeeded, so after Stop the initial phase always runs again. The
            // periodic branch is taken only when Start is called again after success without a
            // Stop.
            if (RestartInInitialState || !succeeded)
            {
                tcb = new TimerCallback(this.initialCallback);
                // The succeeded flag is kept as it is until the initial action succeeds again.
                setState(RetryManagerState.kStartPending, succeeded);
                retryInterval = 0;
                // A due time of 0 makes the first attempt run at once on a thread-pool thread.
                timer = new Timer(tcb, null, 0, 2 * minimumRetryInterval);
            }
            else
            {
                tcb = new TimerCallback(this.periodicCallback);
                setState(RetryManagerState.kRunning, true);
                // Resuming after success runs the periodic action at once, then every
                // periodicInterval.
                timer = new Timer(tcb, null, 0, periodicInterval);
            }
        }

        public void Stop()
        {
            // Stopping from another state is logged, and the timer is still released.
            if (State != RetryManagerState.kRunning &&
                State != RetryManagerState.kStartPending)
            {
                log.InfoFormat("Stop(): State == {0}", State.ToString());
            }

            lock (tokenLock)
            {
                // Clearing succeeded here makes the next Start begin with the initial phase.
                setState(RetryManagerState.kStopped, false);

                if (timer != null)
                {
                    timer.Dispose();
                    timer = null;
                }
            }
        }

        /// <summary>
        /// This method will stop and restart the RetryManager at the
        /// initial state
        /// </summary>
        public void InitialState()
        {
            Stop();
            succeeded = false;
            Start();
        }
        #endregion //Public Methods

        #region IDisposable Members
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            lock (tokenLock)
            {
                if (!disposed)
                {
                    if (disposing)
                    {
                        if (timer != null)
                        {
                            timer.Dispose();
                            timer = null;
                        }
                    }
                    // The flag is set even when called without disposing, so initialCallback skips
                    // later ticks.
                    disposed = true;
                }
            }
        }
        #endregion //IDisposable Members
    }
}
