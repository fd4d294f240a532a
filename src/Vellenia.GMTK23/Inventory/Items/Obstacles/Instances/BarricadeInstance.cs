/*
 * Tracks a placed barricade's hit points. The progress bar's maximum comes from the inspector
 * value in Awake, and the bar's value is refreshed every frame.
 */
using Vellenia.GameCore.DI;
using Vellenia.GMTK23.Audio;
using Vellenia.GMTK23.UserInterface;
using UnityEngine;

namespace Vellenia.GMTK23.Inventory.Items.Obstacles.Instances
{
    public class BarricadeInstance : MonoBehaviour
    {
        [SerializeField] private ProgressBar _progressBar;

        [SerializeField] private float _hitPoints = 500;
        
        private AudioManager _audioManager;

        public float HitPoints
        {
            get => _hitPoints; 
            set
            {
                // The damage sound plays only when the value actually changes, so assigning the
                // same value is silent.
                if (_hitPoints != value)
                {
                    _audioManager.PlayRepeatingFX(AudioManager.FXSounds.BarricadeDamage, "Player");
                }
                
                _hitPoints = value;
            }
        }

        private void Awake()
        {
            _progressBar.RewriteMaxValue((int)_hitPoints, false);
            _audioManager = GameContext.GetService<AudioManager>();
        }

        private void Update()
        {
            UpdateCanvas();
        }

        private void UpdateCanvas()
        {
            // The value is cast to int, which drops the fraction, so 499.6 hit points show as 499.
            _progressBar.Value = (int)_hitPoints;
        }
    }
}
