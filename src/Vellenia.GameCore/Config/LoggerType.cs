namespace Vellenia.GameCore.Config
{
    public enum LoggerType
    {
        /// <summary>
        /// The only value GameContext accepts; any other makes it throw
        /// ArgumentOutOfRangeException.
        /// </summary>
        ConsoleLogger,
    }
}
