using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.Extensions.Logging;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityStandIn;
using Vellenia.GameCore;
using Vellenia.GameCore.Config;
using Vellenia.GameCore.DI;
using Vellenia.GameCore.DI.Attributes;
using Vellenia.GameCore.Extensions;
using Vellenia.GameCore.Helpers;
using Vellenia.GameCore.Loading;
using Vellenia.GameCore.Logging;
using Vellenia.GameCore.Runtime;
using Vellenia.GMTK23;
using Vellenia.GMTK23.Events;
using Vellenia.UI.MVP;
using Xunit;
using static Vellenia.Arcade.Tests.TestHost;
using Object = UnityEngine.Object;

namespace Vellenia.Arcade.Tests
{
    public class InjectProbe : MonoBehaviour
    {
        [Inject]
        private Mediator _mediator;

        public bool InjectedAtAwake;

        private void Awake() => InjectedAtAwake = _mediator != null;
    }

    public class ConfigProbe : MonoBehaviour
    {
        [Inject]
        private GameConfig _config;

        public GameConfig Config => _config;
    }

    /// <summary>A context with a public field left empty beside a set one.</summary>
    public class ProbeContext : GameContext
    {
        public ConfigProbe Missing, Probe;
    }

    public class SingletonProbe : MonoSingleton<SingletonProbe>
    {
        public int Inits;

        protected override void Init() => Inits++;
    }

    public class CoreTests
    {
        [Fact]
        public void GameContext_ProvidesTheBuildConfigLoggersAndItsFieldsWithTheirInjectedFields()
        {
            _ = Player;
            var context = (Context)GameContext.Instance;
            Assert.Equal("Test Build", GameContext.GetService<GameConfig>().name);
            Assert.Same(context.MvpManager, GameContext.GetService<MvpManager>());
            Assert.Same(context.Mediator, GameContext.GetService(typeof(Mediator)));
            Assert.IsType<ConsoleLoggerFactory>(GameContext.GetService<ILoggerFactory>());
            var log = Capture(() => GameContext.GetService<ILogger<CoreTests>>().LogInformation("from the provider"));
            log += Capture(() => GameContext.GetLogger<CoreTests>().LogDebug("from GetLogger"));
            Assert.Contains("[Information] [Vellenia.Arcade.Tests.CoreTests] from the provider", log);
            Assert.Contains("[Debug] [Vellenia.Arcade.Tests.CoreTests] from GetLogger", log);
            var injected = typeof(MvpManager).GetField("_logger", BindingFlags.Instance | BindingFlags.NonPublic);
            Assert.NotNull(injected.GetValue(context.MvpManager));
        }

        [Fact]
        public void GameContext_QuitFreesTheInstance_ThenANewContextInTheEditorInjectsTheEditorConfigBesideAnEmptyField()
        {
            _ = Player;
            var root = new GameObject("Probe Context");
            root.SetActive(false);
            var config = ScriptableObject.CreateInstance<GameConfig>();
            var context = root.AddComponent<ProbeContext>();
            Host.Set(context, "_editorConfiguration", config);
            Host.Set(context, "_testBuildConfiguration", ScriptableObject.CreateInstance<GameConfig>());
            context.Probe = root.AddComponent<ConfigProbe>();
            try
            {
                Application.Quit();
                Assert.Null(GameContext.Instance);
                Host.IsEditor = true;
                root.SetActive(true);
                Assert.Same(context, GameContext.Instance);
                Assert.Same(config, context.Probe.Config);
            }
            finally
            {
                Host.IsEditor = false;
                Object.DestroyImmediate(root);
                RestoreSingletons();
            }
        }

        [Fact]
        public void PlatformFactories_TheGameServiceFactoryOfThePlatformRegisters_WithoutAnAdFactoryNoAds()
        {
            _ = Player;
            Assert.True(SampleGameServiceFactory.Created);
            Assert.NotNull(GameContext.GetService<SampleProgress>());
            Assert.False(GameContext.AdsAvailable);
        }

        [Fact]
        public void LoadingManager_RunsItsOperationsInOrderWithProgress_CompletesInAFrame_OnceLoadedOnlyCompletes()
        {
            LoadScene("Empty");
            var loaded = typeof(LoadingManager).GetField("_isInitialized", BindingFlags.Static | BindingFlags.NonPublic);
            loaded.SetValue(null, false);
            try
            {
                Host.RegisterAddressable("Loading Test", Prefab("Loading Test"));
                var (order, progress, completed) = (new List<string>(), new List<float>(), 0);
                var manager = new LoadingManager();
                manager.AddOperation(() =>
                {
                    var handle = Addressables.LoadAssetAsync<GameObject>("Loading Test");
                    handle.Completed += h => order.Add(h.Result.name);
                    return handle;
                });
                manager.AddOperation<Context, GameObject>(context =>
                {
                    order.Add(context.name);
                    return Addressables.LoadAssetAsync<GameObject>("Loading Test");
                });
                manager.AddOperation(() =>
                {
                    order.Add("task");
                    return Task.CompletedTask;
                });
                manager.AddOperation(async () => await Task.Delay(40));
                var completedOn = 0;
                manager.Progress += (_, value) => progress.Add(value);
                manager.LoadingCompleted += (_, _) => (completed, completedOn) = (completed + 1, Environment.CurrentManagedThreadId);
                manager.Invoke();
                Assert.Equal(new[] { "Loading Test", "Game Context", "task" }, order);
                for (var i = 0; i < 100 && completed == 0; i++)
                {
                    Thread.Sleep(10);
                    Frames(1);
                }

                Assert.Equal(new[] { 25f, 50f, 75f, 100f }, progress);
                Assert.Equal(1, completed);
                Assert.Equal(Environment.CurrentManagedThreadId, completedOn);

                var again = new LoadingManager();
                again.AddOperation(() =>
                {
                    order.Add("again");
                    return Task.CompletedTask;
                });
                again.LoadingCompleted += (_, _) => completed++;
                again.Invoke();
                Assert.Equal(2, completed);
                Assert.Equal(3, order.Count);
            }
            finally
            {
                loaded.SetValue(null, true);
            }
        }

        [Fact]
        public void Injection_FillsInjectFieldsBeforeAwakeInEveryOverload_AndRestoresTheOriginal()
        {
            LoadScene("Empty");
            var prefab = Prefab("Probe", typeof(InjectProbe));
            var parent = new GameObject("Parent").transform;
            var clones = new[]
            {
                Injection.Instantiate(prefab), Injection.Instantiate(prefab, parent),
                Injection.Instantiate(prefab, Vector3.one, Quaternion.identity),
                Injection.Instantiate(prefab, Vector3.one, Quaternion.identity, parent),
                Injection.Instantiate(prefab, parent, true),
            };
            Assert.All(clones, c => Assert.True(c.activeSelf && c.GetComponent<InjectProbe>().InjectedAtAwake));
            Assert.Same(parent, clones[3].transform.parent);
            Assert.Equal(Vector3.one, clones[3].transform.position);
            Assert.True(prefab.activeSelf);
            prefab.SetActive(false);
            Assert.False(Injection.Instantiate(prefab).activeSelf);
            Assert.False(prefab.activeSelf);

            var target = new GameObject("Target");
            target.SetActive(false);
            var probe = target.AddComponent<InjectProbe>();
            var scene = new GameObject("Scene Context");
            scene.SetActive(false);
            Host.Set(scene.AddComponent<SceneInjectionContext>(), "_injectionTargets", new[] { target });
            scene.SetActive(true);
            Assert.True(target.activeSelf && probe.InjectedAtAwake);
        }

        [Fact]
        public void ConsoleLogger_LogsFromItsMinimumLevelToTheMatchingDebugChannelWithTheException()
        {
            var logger = new ConsoleLogger("Category", LogLevel.Information);
            var (output, error) = (new StringWriter(), new StringWriter());
            var (previousOutput, previousError) = (Console.Out, Console.Error);
            Console.SetOut(output);
            Console.SetError(error);
            try
            {
                logger.LogDebug("hidden");
                logger.LogInformation("told");
                logger.LogWarning("careful");
                logger.LogError(new InvalidOperationException("boom"), "failed");
                logger.LogCritical("down");
            }
            finally
            {
                Console.SetOut(previousOutput);
                Console.SetError(previousError);
            }

            Assert.Equal($"[Information] [Category] told{Environment.NewLine}Warning: [Warning] [Category] careful{Environment.NewLine}", output.ToString());
            Assert.StartsWith("Error: [Error] [Category] failed; System.InvalidOperationException: boom", error.ToString());
            Assert.Contains("Error: [Critical] [Category] down", error.ToString());
        }

        [Fact]
        public void RuntimeHelper_AndroidIsASmartphoneOthersComputers_TheComponentHidesItsObjectThere()
        {
            LoadScene("Empty");
            try
            {
                Host.Platform = RuntimePlatform.Android;
                RuntimeHelper.Init(null);
                Assert.True(RuntimeHelper.IsRuntimeDevice(RuntimeDevice.Smartphone));
                Host.Platform = RuntimePlatform.LinuxPlayer;
                RuntimeHelper.Init(null);
                Assert.Equal(RuntimeDevice.Computer, RuntimeHelper.RuntimeDevice);
                GameObject Hidden(RuntimeDevice device)
                {
                    var gameObject = new GameObject(device.ToString());
                    gameObject.SetActive(false);
                    Host.Set(gameObject.AddComponent<DisableForRuntimeDevice>(), "_disableFor", device);
                    gameObject.SetActive(true);
                    return gameObject;
                }

                Assert.False(Hidden(RuntimeDevice.Computer).activeSelf);
                Assert.True(Hidden(RuntimeDevice.Smartphone).activeSelf);
            }
            finally
            {
                Host.Platform = RuntimePlatform.LinuxPlayer;
                RuntimeHelper.Init(null);
            }
        }

        [Fact]
        public void MonoSingleton_TheFirstInstanceWinsSurvivesSceneLoadsAndInitsOnce()
        {
            LoadScene("Empty");
            var first = new GameObject("First").AddComponent<SingletonProbe>();
            var second = new GameObject("Second").AddComponent<SingletonProbe>();
            Assert.Same(first, SingletonProbe.Instance);
            Assert.True(second == null);
            first.gameObject.SetActive(false);
            first.gameObject.SetActive(true);
            LoadScene("Empty");
            Assert.False(first == null);
            Assert.Equal(1, first.Inits);
        }

        [Fact]
        public void Helpers_PopRemovesAndReturnsOrThrows()
        {
            var dictionary = new Dictionary<string, int> { ["a"] = 1 };
            Assert.Equal(1, dictionary.Pop("a"));
            Assert.Empty(dictionary);
            Assert.Throws<KeyNotFoundException>(() => dictionary.Pop("a"));
        }
    }
}
