using System;
using CodeStage.AntiCheat.ObscuredTypes;

namespace Vellenia.Timers 
{
    /// <summary>
    /// TimerManager updates a timer only while State is Running and stops tracking it when Disposed
    /// is raised. Pausing only changes State and does not stop a direct Update call.
    /// </summary>
    public interface ITimer : IDisposable
    {
        /// <summary>
        /// Occurs when the timer gets disposed
        /// </summary>
        event EventHandler<ITimer> Disposed;
        
        /// <summary>
        /// Whether the duration has passed
        /// </summary>
        bool IsCompleted { get; }
        
        /// <summary>
        /// The duration
        /// </summary>
        ObscuredFloat Duration { get; }
        
        /// <summary>
        /// The time passed
        /// </summary>
        ObscuredFloat ElapsedTime { get; }
        
        /// <summary>
        /// The execution state
        /// </summary>
        TimerState State { get; }

        /// <summary>
        /// Whether to update the duration and react when the duration has passed
        /// </summary>
        /// <param name="deltaTime">The <see cref="UnityEngine.Time.deltaTime"/> of the tick frame</param>
        void Update(float deltaTime);

        /// <summary>
        /// Whether to pause this timer. This blocks <see cref="Update"/> of this instance.
        /// </summary>
        void Pause();

        /// <summary>
        /// Whether to resume this timer. This unblocks <see cref="Update"/> of this instance.
        /// </summary>
        void Resume();
    }
}
