/*
 * Holds the single game state and broadcasts its changes. SetState updates CurrentState, raises
 * GameStateChanged, and then raises GameResumed or GamePaused. InvokeWhen either runs a callback
 * at once or queues it under a state. Each queue is drained one frame after a change into its
 * state, by a coroutine hooked to GameStateChanged in Init.
 */
namespace Vellenia.PauseSystem
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using GameCore;
    using UnityEngine;

    public class GameStateManager : MonoSingleton<GameStateManager>
    {
        [Tooltip("Changes of this value does not take any effect. Is just for debuging purposes.")] public GameState
            CurrentState;

        public event EventHandler GamePaused;

        public event EventHandler GameResumed;

        public event EventHandler<GameState> GameStateChanged;

        /// <summary>
        /// There is one queue per state, and the constructor creates both, so InvokeWhen can index
        /// either declared state without a missing-key error.
        /// </summary>
        private readonly Dictionary<GameState, Queue<Action>> _postponedCallbacks;

        public GameStateManager()
        {
            _postponedCallbacks = new Dictionary<GameState, Queue<Action>>
            {
                {GameState.Running, new Queue<Action>()}, {GameState.Paused, new Queue<Action>()},
            };
        }

        protected override void Init()
        {
            base.Init();
            GameStateChanged += InvokePostponedActions;
        }

        private void InvokePostponedActions(object sender, GameState currentState)
        {
            StartCoroutine(InvokePostponedActionsNextFrame(currentState));
        }

        public void SetState(GameState newState)
        {
            // A repeated call with the current state returns early, so no events fire and no queue
            // is drained.
            if (CurrentState == newState)
                return;

            CurrentState = newState;
            GameStateChanged?.Invoke(this, newState);

            switch (newState)
            {
                case GameState.Running:
                    GameResumed?.Invoke(this, EventArgs.Empty);
                    break;
                case GameState.Paused:
                    GamePaused?.Invoke(this, EventArgs.Empty);
                    break;

                default:
                    throw new ArgumentOutOfRangeException(nameof(newState), newState, null);
            }
        }

        public void PauseGame()
        {
            SetState(GameState.Paused);
        }

        public void ResumeGame()
        {
            SetState(GameState.Running);
        }

        public void InvokeWhen(GameState state, Action callback)
        {
            // Example: InvokeWhen(Paused, cb) while Running queues cb, and cb then runs the frame
            // after PauseGame rather than during that call.
            if (CurrentState == state)
                callback();
            else
                _postponedCallbacks[state].Enqueue(callback);
        }

        private IEnumerator InvokePostponedActionsNextFrame(GameState currentState)
        {
            //Wait un next frame to allow unittest checks before any delayed side effect takes place.
            yield return null;

            // This drains the queue of the state passed in when the coroutine was scheduled, even
            // if CurrentState changed during the frame it waited.
            var queue = _postponedCallbacks[currentState];
            while (queue.Count > 0)
                queue.Dequeue().Invoke();
        }
    }
}
