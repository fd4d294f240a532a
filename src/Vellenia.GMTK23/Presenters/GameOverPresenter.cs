/*
 * Game-over screen handler. PlayAgain resets the level queue through the injected LevelManager,
 * then reloads the "Room" scene, so the reset happens before the new scene starts.
 */
using Vellenia.GameCore.DI.Attributes;
using Vellenia.GMTK23.Levels;
using Vellenia.UI.MVP.Presenters;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Vellenia.GMTK23.Presenters
{
    public class GameOverPresenter : Presenter
    {
        [SerializeField]
        private Button _playAgainButton;
        
        [Inject]
        private LevelManager _levelManager;

        public void PlayAgain()
        {
            _levelManager.RestartQueue();
            SceneManager.LoadScene("Room");
        }
    }
}
