/*
 * The two states the pause system moves between, running and paused.
 */
namespace Vellenia.PauseSystem
{
    public enum GameState
    {
        Running,
        Paused,
    }
}
