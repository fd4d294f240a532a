using System;
using System.Linq;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Vellenia.GameCore.AdServices;
using Vellenia.GameCore.AdServices.DevNull;
using Vellenia.GameCore.Config;
using Vellenia.GameCore.GameServices;
using Vellenia.GameCore.Loading;
using Vellenia.GameCore.Logging;
using Vellenia.GameCore.Runtime;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;
using JetBrains.Annotations;
using System.Reflection;
using Vellenia.GameCore.DI.Helpers;

namespace Vellenia.GameCore.DI
{
    /// <summary>
    /// Use <see cref="GameContext"/> class to declare singleotns inside inspector that are bound to a game object
    /// Provides a "drag and drop" way for initializing objects in scene. Also <see cref="GameConfig"/> is injected into self.
    /// Use <see cref="GetService{TService}"/> or <see cref="GetService(System.Type)"/> to resolve services from <see cref="ServiceCollection"/>
    /// </summary>
    public abstract class GameContext : MonoSingleton<GameContext>
    {
        private const string GameConfigGroup = "Game Configuration";
        private const string Loading = "Game Loading";
        /// <summary>
        /// Name of the game object prefab inside Addressbale Assets
        /// </summary>
        private const string GameObjectName = "Game Context";

        
        /// <summary>
        /// Built once in Init; GetService and GetLogger read it through the singleton Instance.
        /// </summary>
        private IServiceProvider _provider;
        private ILogger<GameContext> _logger;

        private Type _containerType;
        /// <summary>
        /// Public instance fields of the concrete subclass; each is registered as a singleton and
        /// then injected.
        /// </summary>
        private FieldInfo[] _monoFields;

        [Tooltip("Defines the configuration file for the development inside Unity Editor")]
        [SerializeField]
        private GameConfig _editorConfiguration;
        
        [Tooltip("Defines the configuration file used for the development builds")]
        [SerializeField]
        private GameConfig _testBuildConfiguration;
        
        [Tooltip("Defines the configuration file used for the production builds")]
        [SerializeField]
        private GameConfig _productionBuildConfiguration;
        
        [SerializeField, CanBeNull]
        private LoadingSetup _loadingSetup;

        public static bool AdsAvailable;

        private GameConfig GameConfig
        {
            get
            {
                // The editor check comes first because Debug.isDebugBuild is also true in the
                // editor.
                if (Application.isEditor)
                {
                    return _editorConfiguration;
                }

                if (Debug.isDebugBuild)
                {
                    return _testBuildConfiguration;
                }

                return _productionBuildConfiguration;
            }
        }

        /// <summary>
        /// Each access builds a new manager that queues the context load.
        /// </summary>
        public static LoadingManager Loader
        {
            get
            {
                var manager = new LoadingManager();
                manager.AddOperation<GameObject>(LoadContextAsync);
                return manager;
            }
        }

        /// <summary>
        /// Order matters: the logger exists before anything logs, ad and game services register
        /// before the fields and subclass services, and injection runs only after the provider is
        /// built so [Inject] fields can resolve.
        /// </summary>
        protected override void Init()
        {
            ILoggerFactory loggerFactory = new ConsoleLoggerFactory(GameConfig);
            _logger = loggerFactory.CreateLogger<GameContext>();
            
            _logger.LogInformation("Initializing Game Context");
            _logger.LogDebug("Using {GameConfig} configuration", GameConfig.name);

            _containerType = GetType();
            _monoFields = _containerType.GetFields(BindingFlags.Instance | BindingFlags.Public);

            // initialize runtime helper
            RuntimeHelper.Init(GameConfig);

            // service collection
            var services = new ServiceCollection();

            // initialize ad and game services
            InitializeAdServices(services);
            InitializeGameServices(services);

            // game object should be registered to be injected with dependencies
            RegisterGameObjects(services);

            RegisterServices(services);

            // build provider
            _provider = services.BuildServiceProvider();

            foreach (var fieldInfo in _monoFields)
            {
                var monoBehaviour = fieldInfo.GetValue(this) as MonoBehaviour;
                InjectionHelper.InjectToMonoBehaviour(monoBehaviour);
            }
        }

        private void InitializeGameServices(IServiceCollection services)
        {
            _logger.LogTrace("Initializing Game Services");
            
            var platform = Application.platform;
            // Takes the first type in a "Vellenia" assembly that implements an interface named
            // IGameServiceFactory and has a matching platform attribute. No match means no game
            // services.
            var gameServiceFactory = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.FullName.StartsWith("Vellenia"))
                .SelectMany(assembly => assembly.DefinedTypes.Where(type => type.GetInterface("IGameServiceFactory") != null))
                .FirstOrDefault(t => t.GetCustomAttributes<GameServicePlatformAttribute>().Any(a => a.RuntimePlatform == platform));

            if (gameServiceFactory == null)
            {
                _logger.LogDebug("No Game Service Factory found for {Platform}", platform);
                return;
            }
            
            _logger.LogDebug("Found {FactoryName} for platform {Platform}", gameServiceFactory, platform);
            
            // The factory needs a public parameterless constructor.
            var instance = (IGameServiceFactory) Activator.CreateInstance(gameServiceFactory);
            instance.CreateGameObject();
            instance.RegisterServices(services);
        }

        private void InitializeAdServices(IServiceCollection services)
        {
            _logger.LogTrace("Initializing Ad Services");
            
            var platform = Application.platform;
            var adServiceFactory = AppDomain.CurrentDomain.GetAssemblies()
                .Where(assembly => assembly.FullName.StartsWith("Vellenia"))
                .SelectMany(assembly => assembly.DefinedTypes.Where(type => type.GetInterface("IAdServiceFactory") != null))
                .FirstOrDefault(t => t.GetCustomAttributes<AdServicePlatformAttribute>().Any(a => a.RuntimePlatform == platform));

            // With no matching factory, the empty DevNull factory is used and ads are marked
            // unavailable.
            if (adServiceFactory == null)
            {
                _logger.LogDebug("No Ad Service Factory found for {Platform}, loading DevNull provider", platform);

                AdsAvailable = false;
                
                var devNullServiceFactory = new DevNullServiceFactory();
                devNullServiceFactory.CreateAdManager();
                devNullServiceFactory.RegisterServices(services);
                return;
            }
            
            _logger.LogDebug("Found {FactoryName} for platform {Platform}", adServiceFactory, platform);
            
            var instance = (IAdServiceFactory) Activator.CreateInstance(adServiceFactory);
            instance.CreateAdManager();
            instance.RegisterServices(services);

            // Set only after the factory has created and registered everything.
            AdsAvailable = true;
        }

        private void RegisterGameObjects(IServiceCollection services)
        {
            _logger.LogDebug("Registering game objects");
            _logger.LogDebug("Found {Count} fields to be registered as singletons on type {Type}", _monoFields.Length, _containerType);
            
            // register fields as singletons
            foreach (var fieldInfo in _monoFields)
            {
                _logger.LogTrace("Registering type {Type}", fieldInfo.FieldType);
                var classInstance = fieldInfo.GetValue(this);
                if (classInstance == null)
                {
                    _logger.LogCritical("Value of field {Field} is null", fieldInfo.Name);
                    continue;
                }
                
                // Registered under the field's declared type, so it must be resolved by that type.
                // Null fields are skipped, and resolving them later throws.
                services.AddSingleton(fieldInfo.FieldType, classInstance);
            }
        }

        /// <summary>
        /// Override this method to implement your own services using Microsoft Dependency Injection API.
        /// Register them here as singletons
        /// </summary>
        /// <example>
        /// <code>
        /// protected override void RegisterServices(IServiceCollection services)
        /// {
        ///     services.AddSingleton((provider => new SomeServiceClass()));
        /// }
        /// </code>
        /// </example> 
        protected virtual void RegisterServices(IServiceCollection services)
        {
            // Overrides must call base, because GetLogger needs the ILoggerFactory registered here
            // and GameConfig is resolved from here.
            services.AddSingleton(GameConfig);

            if (GameConfig.LoggerType == LoggerType.ConsoleLogger)
            {
                services.AddSingleton<ILoggerFactory, ConsoleLoggerFactory>();
                services.AddSingleton(typeof(ILogger<>), typeof(Logger<>));
            }
            else
            {
                throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Get service from <see cref="ServiceCollection"/> by type
        /// </summary>
        /// <remarks>
        /// Use <see cref="RegisterServices"/> to register custom types to be retrieved from this method
        /// </remarks>
        /// <typeparam name="TService">Service type</typeparam>
        public static TService GetService<TService>()
        {
            // Throws if the type was never registered, and works only after Init has built the
            // provider.
            return Instance._provider.GetRequiredService<TService>();
        }

        /// <summary>
        /// Get service from <see cref="ServiceCollection"/> by type
        /// </summary>
        /// <remarks>
        /// Use <see cref="RegisterServices"/> to register custom types to be retrieved from this method
        /// </remarks>
        /// <param name="serviceType">Service type</param>
        public static object GetService(Type serviceType)
        {
            return Instance._provider.GetRequiredService(serviceType);
        }

        /// <summary>
        /// Get instance of <see cref="ILogger"/> by type
        /// </summary>
        /// <typeparam name="TLoggerType">Type that contains consumers of the logger</typeparam>
        /// <returns>Logger instance</returns>
        public static ILogger<TLoggerType> GetLogger<TLoggerType>()
        {
            // Creates a new logger on each call.
            return Instance._provider.GetRequiredService<ILoggerFactory>().CreateLogger<TLoggerType>();
        }

        /// <summary>
        /// Load game context prefab from addressable assets and initilize it
        /// </summary>
        public static AsyncOperationHandle<GameObject> LoadContextAsync()
        {
            // The key is the address of the context prefab; the instance is given the same name.
            var handle = Addressables.LoadAssetAsync<GameObject>(GameObjectName);

            handle.Completed += OperationOnCompleted;
            
            return handle;
        }

        private static void OperationOnCompleted(AsyncOperationHandle<GameObject> operation)
        {
            var prefab = operation.Result;
            var gameContextInstance = Instantiate(prefab);
            // Setting the name drops the "(Clone)" suffix.
            gameContextInstance.name = GameObjectName;
        }
    }
}
