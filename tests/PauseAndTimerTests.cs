/*
 * Checks the pause system and the timers against the one booted game: GameStateManager events and
 * InvokeWhen callbacks, components that switch off while paused, and the InvokeAfter and
 * OverTimeAction timers. Each test loads the Empty scene, then advances time with Frames, often
 * with a fixed step such as 0.3 or 1 second. It then asserts on the counters and lists that the
 * callbacks fill. Every test shares the same static game state, so the tests that pause resume the
 * game before they end.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Vellenia.PauseSystem;
using Vellenia.Timers;
using Xunit;
using static Vellenia.Arcade.Tests.TestHost;

namespace Vellenia.Arcade.Tests
{
    /// <summary>
    /// Records every state passed to StateChanged, in order, so a test can compare the whole
    /// sequence.
    /// </summary>
    public class PauseProbe : PauseBehavior
    {
        public readonly List<GameState> States = new();

        protected override void StateChanged(GameState newState) => States.Add(newState);
    }

    /// <summary>
    /// The same probe built on the singleton base, with itself as the generic argument.
    /// </summary>
    public class PauseSingletonProbe : PauseSingleton<PauseSingletonProbe>
    {
        public readonly List<GameState> States = new();

        protected override void StateChanged(GameState newState) => States.Add(newState);
    }

    public class PauseAndTimerTests
    {
        /// <summary>
        /// Resolved through GameContext on each access rather than cached.
        /// </summary>
        private static GameStateManager States => Service<GameStateManager>();

        [Fact]
        public void GameStateManager_RaisesEachChangeOnce_InvokeWhenRunsNowOrTheFrameAfterTheChange()
        {
            LoadScene("Empty");
            var events = new List<string>();
            EventHandler<GameState> changed = (_, state) => events.Add($"changed {state}");
            EventHandler paused = (_, _) => events.Add("paused");
            EventHandler resumed = (_, _) => events.Add("resumed");
            States.GameStateChanged += changed;
            States.GamePaused += paused;
            States.GameResumed += resumed;
            var (whenRunning, whenPaused) = (0, 0);
            try
            {
                // The game is running at this point, so the test expects the Running callback to
                // run at once and the Paused one to wait.
                States.InvokeWhen(GameState.Running, () => whenRunning++);
                States.InvokeWhen(GameState.Paused, () => whenPaused++);
                Assert.Equal((1, 0), (whenRunning, whenPaused));
                States.PauseGame();
                // Setting Paused a second time must not raise another change; the final event list
                // holds "changed Paused" only once.
                States.SetState(GameState.Paused);
                // Registered while paused, so it waits. After the next frame the pending Paused
                // callback has run, and this one still has not.
                States.InvokeWhen(GameState.Running, () => whenRunning++);
                Assert.Equal(0, whenPaused);
                Frames(1);
                Assert.Equal((1, 1), (whenRunning, whenPaused));
                States.ResumeGame();
                Frames(1);
                Assert.Equal(2, whenRunning);
                // Each GameStateChanged is raised before its matching GamePaused or GameResumed.
                Assert.Equal(new[] { "changed Paused", "paused", "changed Running", "resumed" }, events);
            }
            finally
            {
                // Resuming here and removing the handlers keeps a failed assertion from leaving
                // the shared game paused or from feeding later tests' events into this list.
                States.ResumeGame();
                States.GameStateChanged -= changed;
                States.GamePaused -= paused;
                States.GameResumed -= resumed;
            }
        }

        [Fact]
        public void PauseBehaviourAndSingleton_AreDisabledWhilePausedAndToldOfEachState()
        {
            LoadScene("Empty");
            var behaviour = new GameObject("Pause Probe").AddComponent<PauseProbe>();
            var singleton = new GameObject("Pause Singleton").AddComponent<PauseSingletonProbe>();
            States.PauseGame();
            try
            {
                Assert.False(behaviour.enabled || singleton.enabled);
                // A component created during the pause also starts disabled, not just the ones
                // that already existed.
                Assert.False(new GameObject("Made While Paused").AddComponent<PauseProbe>().enabled);
            }
            finally
            {
                States.ResumeGame();
            }

            Assert.True(behaviour.enabled && singleton.enabled);
            // Each probe saw exactly one Paused and one Running.
            Assert.Equal(new[] { GameState.Paused, GameState.Running }, behaviour.States);
            Assert.Equal(new[] { GameState.Paused, GameState.Running }, singleton.States);
        }

        [Fact]
        public void InvokeAfter_RunsOnceAfterItsDuration_HoldsWhilePausedOrTheGameIs_DisposedNever()
        {
            LoadScene("Empty");
            var (calls, held, disposed, duringPause) = (0, 0, 0, 0);
            // With 0.3 s frames, three frames total 0.9 s, which is short of 1 s. The fourth frame
            // reaches 1.2 s and fires the callback once.
            InvokeAfter.Create(1f, () => calls++);
            var heldTimer = InvokeAfter.Create(1f, () => held++);
            heldTimer.Pause();
            // A timer disposed before any frame never fires.
            InvokeAfter.Create(0.5f, () => disposed++).Dispose();
            Frames(3, 0.3f);
            Assert.Equal(0, calls);
            Frames(1, 0.3f);
            Assert.Equal(1, calls);
            Frames(5, 0.3f);
            Assert.Equal((1, 0, 0), (calls, held, disposed));
            heldTimer.Resume();
            // The held timer counted nothing while paused, so it needs four more 0.3 s frames (1.2
            // s) after Resume.
            Frames(4, 0.3f);
            Assert.Equal(1, held);

            InvokeAfter.Create(0.5f, () => duringPause++);
            States.PauseGame();
            // Pausing the game also holds the timers: 1.5 s of frames pass and a 0.5 s timer does
            // not fire. Two 0.3 s frames after resuming (0.6 s) do fire it.
            Frames(5, 0.3f);
            States.ResumeGame();
            Assert.Equal(0, duringPause);
            Frames(2, 0.3f);
            Assert.Equal(1, duringPause);
        }

        [Fact]
        public void OverTimeAction_TicksReachesTheEndAt75PercentOnceThenCompletes_UpdateDurationExtendsIt()
        {
            LoadScene("Empty");
            var action = OverTimeAction.Create(4f);
            var (ticks, reaching, completed) = (new List<float>(), 0, 0);
            action.Tick += (_, e) => ticks.Add(e.Elapsed);
            action.ReachingEnd += (_, _) => reaching++;
            action.Completed += (_, _) => completed++;
            Frames(2, 1f);
            Assert.Equal((0, 0), (reaching, completed));
            // The third 1 s frame puts the action at 3 of 4 seconds, which is 75 %, and
            // ReachingEnd is raised once.
            Frames(1, 1f);
            Assert.Equal((1, 0), (reaching, completed));
            Frames(3, 1f);
            Assert.Equal((1, 1), (reaching, completed));
            // The fourth frame completes the action; the two frames after it add no ticks.
            Assert.Equal(new[] { 1f, 2f, 3f, 4f }, ticks);

            var longer = OverTimeAction.Create(4f);
            var updates = new List<(float, bool)>();
            longer.DurationUpdated += (_, e) => updates.Add((e.NewDuration, e.IsReachingEnd));
            longer.ReachingEnd += (_, _) => reaching++;
            Frames(3, 1f);
            // At 3 s elapsed (ReachingEnd already raised, so the count is 2), adding 4 s gives a
            // new duration of 8. 3 of 8 is 37.5 %, so IsReachingEnd is false, and RemainingTime is
            // 8 − 3 = 5.
            longer.UpdateDuration(4f);
            Assert.Equal(new[] { (8f, false) }, updates);
            Assert.Equal(5f, longer.RemainingTime);
            Frames(3, 1f);
            // After three more frames, 6 of 8 is 75 % again, so ReachingEnd fires a second time
            // for this action: 1 + 2 = 3.
            Assert.Equal(3, reaching);
        }
    }
}
