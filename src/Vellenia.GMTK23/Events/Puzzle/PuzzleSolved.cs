/*
 * Data-less event message that RoomManager sends each time one of its puzzles is solved.
 */
namespace Vellenia.GMTK23.Events.Puzzle
{
    public class PuzzleSolved : IEventMessage
    {
    }
}
