/*
 * Boots the game once per test process through a lazily created GamePlayer and gives the tests
 * their shared helpers. The helpers run player commands, capture console output, resolve services,
 * load scenes, step frames, build prefab-like and child objects, reassign MonoSingleton instances
 * and find active objects by name. Boot runs on the first use of Player. Because the engine and
 * the game state are static, the assembly attribute turns off parallel test runs.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityStandIn;
using Vellenia.GameCore;
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Player;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Vellenia.Arcade.Tests
{
    /// <summary>
    /// The game booted once through the player example (the engine, LoadingManager and the singletons are static),
    /// and the helpers every test starts from.
    /// </summary>
    public static class TestHost
    {
        /// <summary>
        /// The writer the player prints to; Play clears it before each batch of commands.
        /// </summary>
        private static readonly StringWriter Output = new();
        /// <summary>
        /// Boot runs on the first read of Value; Lazy's default thread-safe mode runs it only once.
        /// </summary>
        private static readonly Lazy<GamePlayer> LazyPlayer = new(Boot);
        /// <summary>
        /// Stays null until the first Prefab call creates the holder.
        /// </summary>
        private static Transform _prefabs;

        public static string BootLog { get; private set; }
        public static string BootScreen { get; private set; }

        public static GamePlayer Player => LazyPlayer.Value;

        private static GamePlayer Boot()
        {
            Host.IsDebugBuild = true;
            // A fresh folder under the temp path for each process, so save data from an earlier
            // run is not read.
            Host.PersistentDataPath = Path.Combine(Path.GetTempPath(), "vellenia-tests-" + Guid.NewGuid());
            Host.RegisterScene("Empty");
            GamePlayer player = null;
            // Engine console output during boot goes to BootLog, while the player's own printing
            // goes to Output.
            BootLog = Capture(() => player = GamePlayer.Boot(Output));
            player.Run("show");
            // Holds everything written to Output during boot and the "show" command.
            BootScreen = Output.ToString();
            return player;
        }

        /// <summary>Runs player commands and returns what they printed, engine logs included.</summary>
        public static string Play(params string[] commands)
        {
            var player = Player;
            // Clearing the buffer makes the result cover only these commands; BootScreen was
            // copied out at boot.
            Output.GetStringBuilder().Clear();
            var log = Capture(() => Array.ForEach(commands, player.Run));
            // Engine logs come first and the player's output after them, so the two are not
            // interleaved.
            return log + Output;
        }

        public static string Capture(Action action)
        {
            // Both streams are sent to one writer, so their text stays in write order. They are
            // restored in finally even when the action throws.
            var (output, error) = (Console.Out, Console.Error);
            var capture = new StringWriter();
            Console.SetOut(capture);
            Console.SetError(capture);
            try
            {
                action();
            }
            finally
            {
                Console.SetOut(output);
                Console.SetError(error);
            }

            return capture.ToString();
        }

        public static T Service<T>() => GameContext.GetService<T>();

        /// <summary>Loads a scene at the end of a frame, the game booted first.</summary>
        public static void LoadScene(string scene)
        {
            // Reading Player forces the boot before the first scene load.
            _ = Player;
            SceneManager.LoadScene(scene);
            // Two frames are stepped so that the load, which happens at the end of a frame, has
            // finished before the test goes on.
            Frames(2);
        }

        public static void Frames(int count, float deltaTime = GamePlayer.FrameTime)
        {
            for (var i = 0; i < count; i++)
            {
                Host.RunFrame(deltaTime);
            }
        }

        /// <summary>An object kept like a prefab, under an inactive holder.</summary>
        public static GameObject Prefab(string name, params Type[] components)
        {
            // The holder is created once, inactive so the objects under it stay out of play.
            // DontDestroyOnLoad keeps it through each test's LoadScene.
            if (_prefabs == null)
            {
                var holder = new GameObject("Test Prefabs");
                holder.SetActive(false);
                UnityEngine.Object.DontDestroyOnLoad(holder);
                _prefabs = holder.transform;
            }

            return Child(name, _prefabs, components);
        }

        public static GameObject Child(string name, Transform parent, params Type[] components)
        {
            // Every object gets a RectTransform so UI components can lay it out. Passing false to
            // SetParent keeps its local values instead of its world position.
            var gameObject = new GameObject(name, typeof(RectTransform));
            gameObject.transform.SetParent(parent, false);
            foreach (var component in components)
            {
                gameObject.AddComponent(component);
            }

            return gameObject;
        }

        /// <summary>
        /// Application.Quit frees every MonoSingleton where Unity's player would end; the tests go on with the same
        /// game, so each live singleton takes its place back.
        /// </summary>
        public static void RestoreSingletons()
        {
            // Walks every MonoBehaviour under the scene roots and climbs each type's base classes.
            // For each closed MonoSingleton<> found, it sets that type's static Instance to the
            // behaviour through reflection. If two live objects share a singleton type, the last
            // one visited wins.
            foreach (var behaviour in Host.Roots.SelectMany(r => r.GetComponentsInChildren<MonoBehaviour>()))
            {
                for (var type = behaviour.GetType(); type != null; type = type.BaseType)
                {
                    if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(MonoSingleton<>))
                    {
                        type.GetProperty(nameof(MonoSingleton<MonoBehaviour>.Instance)).SetValue(null, behaviour);
                    }
                }
            }
        }

        /// <summary>
        /// Searches only active roots, depth first in GetComponentsInChildren order, and returns
        /// the first object with the name or null.
        /// </summary>
        public static GameObject Find(string name) => Host.Roots.Where(r => r.activeInHierarchy)
            .SelectMany(r => r.GetComponentsInChildren<Transform>()).Select(t => t.gameObject).FirstOrDefault(o => o.name == name);
    }
}
