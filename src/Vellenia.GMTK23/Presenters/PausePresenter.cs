/*
 * Pause menu handler that uses the injected game-state, audio and level services. Resume unpauses
 * the game and shows the HUD. Quit also unpauses first, then stops all audio and resets the level
 * queue before loading the "Menu" scene.
 */
using Vellenia.GameCore.DI.Attributes;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.NPCs;
using Vellenia.GMTK23.Room;
using Vellenia.PauseSystem;
using Vellenia.UI.MVP.Presenters;
using UnityEngine.SceneManagement;

namespace Vellenia.GMTK23.Presenters
{
    public class PausePresenter : Presenter
    {
        [Inject]
        private GameStateManager _gameStateManager;
        
        [Inject]
        private AudioManager _audioManager;
        
        [Inject]
        private LevelManager _levelManager;

        public void OnResume()
        {
            _gameStateManager.ResumeGame();
            Display<HudPresenter>();
        }

        public void OnQuit()
        {
            _gameStateManager.ResumeGame();
            _audioManager.StopAllSources();
            _levelManager.RestartQueue();
            SceneManager.LoadScene("Menu");
        }
    }
}
