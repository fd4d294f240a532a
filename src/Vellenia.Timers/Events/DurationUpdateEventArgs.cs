namespace Vellenia.Timers.Events
{
    public class DurationUpdateEventArgs
    {
        /// <summary>
        /// The new duration
        /// </summary>
        public float NewDuration { get; }
        
        /// <summary>
        /// The total time is reaching the end
        /// </summary>
        public bool IsReachingEnd { get; }

        /// <summary>
        /// Values are stored as given; nothing here checks that the duration is positive.
        /// </summary>
        public DurationUpdateEventArgs(float newDuration, bool isReachingEnd)
        {
            NewDuration = newDuration;
            IsReachingEnd = isReachingEnd;
        }
    }
}
