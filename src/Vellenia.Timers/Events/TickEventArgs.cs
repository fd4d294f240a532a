using System;

namespace Vellenia.Timers.Events
{
    public class TickEventArgs : EventArgs
    {
        /// <summary>
        /// The total duration
        /// </summary>
        public float Duration { get; }
        
        /// <summary>
        /// The currently elapsed time
        /// </summary>
        public float Elapsed { get; }
        
        /// <summary>
        /// The remaining time
        /// </summary>
        public float RemainingTime => Duration - Elapsed;

        /// <summary>
        /// Elapsed can pass Duration by the last frame's delta, so RemainingTime can go negative: 5
        /// and 5.2 give -0.2.
        /// </summary>
        public TickEventArgs(float duration, float elapsed)
        {
            Duration = duration;
            Elapsed = elapsed;
        }
    }
}
