/*
 * Starts the game's boot sequence. On Awake it takes the shared LoadingManager, lets the
 * GameLoadingSetup asset register its operations and runs them, then loads the Menu scene once
 * loading completes.
 */
using Vellenia.GameCore.DI;
using Vellenia.GameCore.Loading;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Vellenia.GMTK23
{
    public class GameLoader: MonoBehaviour
    {
        [SerializeField] private GameLoadingSetup _gameLoadingSetup;
        
        private void Awake()
        {
            LoadingManager manager = GameContext.Loader;

            // Handlers are attached before Invoke so that a completion raised during Invoke still
            // reaches them.
            manager.LoadingCompleted += ManagerOnLoadingCompleted;
            manager.Progress += ManagerOnProgress;
            
            _gameLoadingSetup.SetOperations(manager);
            manager.Invoke();
        }

        private void ManagerOnProgress(object sender, float e)
        {
            
        }

        private void ManagerOnLoadingCompleted(object sender, System.EventArgs e)
        {
            SceneManager.LoadScene("Menu");
        }
    }
}
