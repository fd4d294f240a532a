/*
 * Base component that turns itself off while the game is paused and back on while it is running,
 * following GameStateManager's state-change event.
 */
namespace Vellenia.PauseSystem
{
    using GameCore;
    using UnityEngine;

    public class PauseBehavior : MonoBehaviour
    {
        private GameStateManager _gameStateManager;

        protected bool IsPaused => _gameStateManager.CurrentState == GameState.Paused;

        protected virtual void Awake()
        {
            _gameStateManager = GameStateManager.Instance;
            _gameStateManager.GameStateChanged += GameStateManagerOnGameStateChanged;

            // The enabled flag is set here at the start because no change event fires for the
            // state that is already in place.
            enabled = _gameStateManager.CurrentState == GameState.Running;
        }

        protected virtual void OnDestroy()
        {
            // Unsubscribing keeps the manager from calling into this component after it is
            // destroyed.
            _gameStateManager.GameStateChanged -= GameStateManagerOnGameStateChanged;
        }

        private void GameStateManagerOnGameStateChanged(object sender, GameState e)
        {
            enabled = e == GameState.Running;
            StateChanged(e);
        }

        protected virtual void StateChanged(GameState newState)
        {
        }
    }
}
