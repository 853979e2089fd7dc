using System;

namespace DLPScanner
{
    /// <summary>
    /// Used to call a time handler to perform a task that has to be preformed within a time frame
    /// </summary>
    public class TimeCounter
    {
        /// <summary>
        /// The time handler delegate
        /// </summary>
        public delegate void OnTimeHandler();

        private readonly int _delay;

        /// <summary>
        /// Gets or sets the <see cref="OnTimeHandler"/> handler to be invoked when time has passed
        /// </summary>
        public OnTimeHandler OnTime { get; set; }

        /// <summary>
        /// The first window counts from construction, not from the first Tick.
        /// </summary>
        private DateTime _start = DateTime.Now;

        /// <summary>
        /// Initializes an instance with a delay in milliseconds
        /// </summary>
        /// <param name="delay"></param>
        public TimeCounter(int delay)
        {
            _delay = delay;
        }

        /// <summary>
        /// Checks if time has passed to call the <see cref="OnTime"/> handler
        /// </summary>
        public void Tick()
        {
            DateTime stop = DateTime.Now;
            // The comparison is strict, so a delay of 1000 fires only after more than 1000 ms.
            // Since construction or the last firing, calls made before that return without doing
            // anything.
            if ((stop - _start).TotalMilliseconds > _delay)
            {
                // The window is reset before the handler runs, so slow handlers do not push the
                // next firing back. Ticks that come while no handler is set still consume the
                // window.
                _start = stop;
                if (OnTime != null)
                {
                    OnTime();
                }
            }
        }
    }
}
