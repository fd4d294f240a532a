/*
 * Asset, created from the Vellenia menu, that registers the startup operations with the
 * LoadingManager in this order: Localization initialization, then loading of the UI presenters.
 */
using System.Collections.Generic;
using Vellenia.GameCore.Loading;
using UnityEngine;
using UnityEngine.Localization.Settings;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Vellenia.GMTK23
{
    [CreateAssetMenu(menuName = "Vellenia/" + Title, fileName = Title, order = 0)]
    public class GameLoadingSetup: LoadingSetup
    {
        const string Title = "Game Loading Setup";
        
        public override void SetOperations(LoadingManager loadingManager)
        {
            loadingManager.AddOperation(() => LocalizationSettings.InitializationOperation);
            // The generic overload hands the operation the Context, whose MvpManager returns the
            // loaded presenter GameObjects.
            loadingManager.AddOperation<Context, IList<GameObject>>(x => x.MvpManager.LoadPresentersAsync());
        }
    }
}
