/*
 * Gives a singleton base the same pause-driven enabling as PauseBehavior. It subscribes in Init
 * rather than Awake and keeps enabled on only while the state is Running.
 */
namespace Vellenia.PauseSystem
{
    using GameCore;
    using UnityEngine;

    /// <summary>
    /// Singleton that implement a dependency on the pause system.
    /// Enables itself when the game state initializes to Running.
    /// </summary>
    public class PauseSingleton<T> : MonoSingleton<T>
        where T : MonoBehaviour
    {
        private GameStateManager _gameStateManager;

        protected override void Init()
        {
            base.Init();

            _gameStateManager = GameStateManager.Instance;
            _gameStateManager.GameStateChanged += GameStateManagerOnGameStateChanged;

            enabled = _gameStateManager.CurrentState == GameState.Running;
        }

        protected virtual void OnDestroy()
        {
            // The manager is fetched only in Init, so if Init never ran there is no subscription
            // to remove.
            if (_gameStateManager is null)
                return;

            _gameStateManager.GameStateChanged -= GameStateManagerOnGameStateChanged;
        }

        private void GameStateManagerOnGameStateChanged(object sender, GameState e)
        {
            enabled = e == GameState.Running;
            // This runs after enabled is updated, so overrides see the new value.
            StateChanged(e);
        }

        protected virtual void StateChanged(GameState newState)
        {
        }
    }
}
