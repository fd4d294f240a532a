/*
 * Sets up the menu scene: after the audio service is fetched in Awake, Start gets the MVP manager,
 * displays the MenuPresenter and starts the music.
 */
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.Presenters;
using Vellenia.UI.MVP;
using UnityEngine;

namespace Vellenia.GMTK23.Scenes
{
    public class MenuSceneManager: MonoBehaviour
    {
        private MvpManager _mvpManager;
        private AudioManager _audioManager;

        private void Awake()
        {
            _audioManager = GameCore.DI.GameContext.GetService<AudioManager>();
        }

        private void Start()
        {
            _mvpManager = GameCore.DI.GameContext.GetService<MvpManager>();
            _mvpManager.Display<MenuPresenter>();
            
            _audioManager.PlayMusic();
        }
    }
}
