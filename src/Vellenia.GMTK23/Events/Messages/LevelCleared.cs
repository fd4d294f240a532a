/*
 * Event messages: LevelCleared carries no data, LevelFinished reports whether the level was won.
 */
namespace Vellenia.GMTK23.Events.Messages
{
    public class LevelCleared : IEventMessage
    {
    }

    public class LevelFinished: IEventMessage
    {
        public bool Won { get; set; }
    }
}
