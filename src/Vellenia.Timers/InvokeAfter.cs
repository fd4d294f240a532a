using System;
using Vellenia.GameCore.DI;

namespace Vellenia.Timers
{
    /// <summary>
    /// Invokes a callback after a given time
    /// </summary>
    public class InvokeAfter : Timer
    {
        private readonly Action _callback;

        private InvokeAfter(float duration, Action callback)
            : base(duration)
        {
            _callback = callback;
        }

        /// <inheritdoc/>
        public override void Update(float deltaTime)
        {
            base.Update(deltaTime);
            if (IsCompleted)
            {
                // Setting Finished before the callback stops TimerManager from updating this timer
                // again, so the callback runs only once and LateUpdate then removes the timer.
                State = TimerState.Finished;
                _callback.Invoke();
            }
        }

        /// <summary>
        /// Factory method to create a new one-time event
        /// </summary>
        public static InvokeAfter Create(float duration, Action callback)
        {
            var timer = new InvokeAfter(duration, callback);
            // Needs a TimerManager service in GameContext. The timer starts Running and counts
            // from the manager's next Update.
            GameContext.GetService<TimerManager>().RegisterTimer(timer);
            return timer;
        }
    }
}
