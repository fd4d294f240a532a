/*
 * Main-menu handler for UI button callbacks. It switches between the menu and about panels with
 * click and back sounds, loads the "Room" scene to start, opens the instructions presenter, or
 * quits. AudioManager is fetched from GameContext in Awake, so the handlers that play sounds rely
 * on Awake having run.
 */
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Audio;
using Vellenia.UI.MVP.Presenters;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace Vellenia.GMTK23.Presenters
{
    public class MenuPresenter : Presenter
    {
        [SerializeField]
        private GameObject _menuPanel;
        [SerializeField]
        private GameObject _aboutUsPanel;

        private AudioManager _audioManager;

        public void OnAboutUsClick()
        {
            _menuPanel.SetActive(false);
            _aboutUsPanel.SetActive(true);
            _audioManager.PlayFX(AudioManager.FXSounds.Click);
        }
        
        public void OnBackClick()
        {
            _menuPanel.SetActive(true);
            _aboutUsPanel.SetActive(false);
            _audioManager.PlayFX(AudioManager.FXSounds.Back);
        }

        public void OnPlayClick()
        {
            // LoadScene finishes on a later frame, so the start sound below is still triggered
            // from this scene.
            SceneManager.LoadScene("Room");
            _audioManager.PlayFX(AudioManager.FXSounds.GameStart);
        }

        public void OnExitClick()
        {
            // Application.Quit has no effect when running inside the Unity editor.
            Application.Quit();
        }

        public void OnInstructionsClick() => Display<InstructionsPresenter>();

        private void Awake() => 
            _audioManager = GameContext.GetService<AudioManager>();
    }
}
