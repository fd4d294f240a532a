/*
 * Sets up the game-over scene: displays the GameOverPresenter and clears LevelManager.GameStarted.
 * The next room scene then plays its first-start intro again, with the LevelBegins sound and the
 * slower fade.
 */
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Levels;
using Vellenia.GMTK23.Presenters;
using Vellenia.UI.MVP;
using UnityEngine;

namespace Vellenia.GMTK23.Scenes
{
    public class GameOverSceneManager: MonoBehaviour
    {
        private MvpManager _mvpManager;
        private AudioManager _audioManager;
        private LevelManager _levelManager;
    
        private void Awake()
        {
            _audioManager = GameCore.DI.GameContext.GetService<AudioManager>();
            _levelManager = GameCore.DI.GameContext.GetService<LevelManager>();
        }

        private void Start()
        {
            _mvpManager = GameCore.DI.GameContext.GetService<MvpManager>();
            _mvpManager.Display<GameOverPresenter>();
            _levelManager.GameStarted = false;
        }
    }
}
