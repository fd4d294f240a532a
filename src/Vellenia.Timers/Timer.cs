/*
 * Base timer that adds up the delta times it is given and counts as completed once the elapsed
 * time reaches the duration; subclasses decide what happens at completion.
 */
using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Vellenia.Timers
{
    public abstract class Timer : ITimer
    {
        /// <inheritdoc/>
        public event EventHandler<ITimer> Disposed;

        /// <inheritdoc/>
        public bool IsCompleted => Duration <= ElapsedTime;
        
        /// <inheritdoc/>
        public ObscuredFloat Duration { get; protected set; }
        
        /// <inheritdoc/>
        public ObscuredFloat ElapsedTime { get; protected set; }

        /// <inheritdoc/>
        public TimerState State { get; protected set; }

        /// <summary>
        /// State is left at the enum default, Running, so a new timer is ticked from its first
        /// frame.
        /// </summary>
        protected Timer(float duration)
        {
            Duration = duration;
        }

        /// <inheritdoc/>
        public virtual void Update(float deltaTime)
        {
            // No State check here; pausing only takes effect because TimerManager ticks running
            // timers alone.
            ElapsedTime += deltaTime;
        }

        /// <inheritdoc/>
        public void Pause()
        {
            State = TimerState.Paused;
        }

        /// <inheritdoc/>
        public void Resume()
        {
            State = TimerState.Running;
        }

        /// <inheritdoc/>
        public void Dispose()
        {
            Disposed?.Invoke(this, this);
        }
    }
}
