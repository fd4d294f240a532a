using System.Collections.Generic;
using Microsoft.Extensions.DependencyInjection;
using UnityEngine;
using Vellenia.GameCore.AdServices;
using Vellenia.GameCore.GameServices;
using Vellenia.GMTK23.Saving;
using Vellenia.GMTK23.Saving.Attributes;

namespace Vellenia.Arcade.Tests
{
    /// <summary>A game service factory of a Vellenia assembly for the platform the tests run on.</summary>
    [GameServicePlatform(RuntimePlatform.LinuxPlayer)]
    public class SampleGameServiceFactory : IGameServiceFactory
    {
        /// <summary>
        /// Static, so a test can see this factory was picked for the platform even without holding
        /// the instance.
        /// </summary>
        public static bool Created;

        public void CreateGameObject() => Created = true;

        /// <summary>
        /// One SampleProgress per provider, so every consumer shares the loaded values.
        /// </summary>
        public void RegisterServices(IServiceCollection services) => services.AddSingleton<SampleProgress>();
    }

    /// <summary>An ad factory for another platform only: the game falls back to no ads.</summary>
    [AdServicePlatform(RuntimePlatform.Android)]
    public class SampleAdServiceFactory : IAdServiceFactory
    {
        public void CreateAdManager()
        {
        }

        public void RegisterServices(IServiceCollection services)
        {
        }
    }

    /// <summary>A persistent service as SaveDataManager finds it in a Vellenia.Arcade assembly.</summary>
    [PersistentClass]
    public class SampleProgress : IAfterPersistentLoad
    {
        [PersistentProperty]
        public int Score { get; set; }

        /// <summary>
        /// Starts with one entry. This is the value before any load.
        /// </summary>
        [PersistentProperty]
        public Dictionary<string, int> Stars { get; set; } = new() { ["Level 1"] = 0 };

        public int Loads { get; private set; }

        /// <summary>
        /// Counts load callbacks, so a test can see how many loads reached this instance.
        /// </summary>
        public void AfterPersistentLoad() => Loads++;
    }
}
