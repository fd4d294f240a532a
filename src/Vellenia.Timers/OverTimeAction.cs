using System;
using Vellenia.GameCore.DI;
using Vellenia.Timers.Events;

namespace Vellenia.Timers
{
    /// <summary>
    /// A timer for action which are spread over multiple ticks. 
    /// The elapsed time and current duration will be reported each tick.
    /// </summary>
    public class OverTimeAction : Timer
    {
        /// <summary>
        /// Percentage of Duration at which ReachingEnd fires: 6 s elapsed of 8 s is 75%.
        /// </summary>
        private const int ReachingEndThreshold = 75;
        
        /// <summary>
        /// Occurs after elapsed time is updated
        /// </summary>
        public event EventHandler<TickEventArgs> Tick;

        /// <summary>
        /// Occurs when the duration has passed (successfully).
        /// </summary>
        public event EventHandler Completed;

        /// <summary>
        /// Occurs when the timer has passes or exceeds <see cref="ReachingEndThreshold"/> percentage
        /// </summary>
        public event EventHandler ReachingEnd;

        /// <summary>
        /// Is being called after the duration has been updated in order to tell new duration.
        /// </summary>
        public event EventHandler<DurationUpdateEventArgs> DurationUpdated;

        /// <summary>
        /// The remaining duration
        /// </summary>
        public float RemainingTime => Duration - ElapsedTime;
        
        /// <summary>
        /// Whether <see cref="ReachingEnd"/> event threshold has been exceeded.
        /// </summary>
        public bool IsReachingEnd => ElapsedTime / Duration * 100 >= ReachingEndThreshold;

        /// <summary>
        /// Keeps ReachingEnd to one call per crossing of the threshold; UpdateDuration re-arms it.
        /// </summary>
        private bool _reachingEndInvoked;
        
        /// <summary>
        /// Private, so Create is the only way to get one, and that also registers it.
        /// </summary>
        private OverTimeAction(float duration) : base(duration)
        {
        }

        /// <inheritdoc/>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            // Tick fires on every update, including the last one, and always before ReachingEnd
            // and Completed.
            Tick?.Invoke(this, new TickEventArgs(Duration, ElapsedTime));

            if(IsReachingEnd && !_reachingEndInvoked)
            {
                ReachingEnd?.Invoke(this, EventArgs.Empty);
                _reachingEndInvoked = true;
            }

            if (IsCompleted)
            {
                // State is set to Finished before Completed fires, so handlers already see a
                // finished timer.
                State = TimerState.Finished;
                Completed?.Invoke(this, EventArgs.Empty);
            }
        }
        
        /// <summary>
        /// Updates the duration and tells to all subscribers how did the duration changed
        /// </summary>
        /// <param name="addValue">The duration to add or subtract</param>
        public void UpdateDuration(float addValue)
        {
            Duration += addValue;

            // Lengthening below the threshold re-arms ReachingEnd. At 6 of 8 s, adding 4 gives
            // 50%, so it fires again at 9 of 12 s.
            if (!IsReachingEnd)
            {
                _reachingEndInvoked = false;
            }
            
            DurationUpdated?.Invoke(this, new DurationUpdateEventArgs(Duration, IsReachingEnd));
        }
        
        /// <summary>
        /// Factory method to create a new one-time event
        /// </summary>
        public static OverTimeAction Create(float duration)
        {
            var timer = new OverTimeAction(duration);
            // Registered before it is returned, so the caller gets a timer TimerManager already
            // knows.
            GameContext.GetService<TimerManager>().RegisterTimer(timer);
            return timer;
        }
    }
}
