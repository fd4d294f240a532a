namespace Vellenia.Timers 
{
    /// <summary>
    /// Running is the default value, so a new timer runs without calling Resume.
    /// </summary>
    public enum TimerState
    {
        /// <summary>
        /// The timer is being updated.
        /// </summary>
        Running,
        
        /// <summary>
        /// Update for the timer is being prevented
        /// </summary>
        Paused,
        
        /// <summary>
        /// The duration has passed
        /// </summary>
        Finished
    }
}
