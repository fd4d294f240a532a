/*
 * Kinds of room objects; RoomManager's CostMap treats Wall and Trap specially.
 */
namespace Vellenia.GMTK23.Room
{
    public enum RoomObjectType
    {
        Wall,
        Spawner,
        Puzzle,
        Trap,
        Obstacle,
        ExitDoor,
        RoomDoor,
        PuzzleDoor
    }
}
