/*
 * Door light whose sprite follows the Opened flag: setting Opened stores the value and shows the
 * on or off sprite.
 */
using UnityEngine;

namespace Vellenia.GMTK23.Room
{
    public class PuzzleDoor: MonoBehaviour
    {
        [SerializeField] private Sprite _lightOff;
        [SerializeField] private Sprite _lightOn;
        [SerializeField] private SpriteRenderer _spriteRenderer;
    
        private bool _opened;
        public bool Opened
        {
            get => _opened;
            set
            {
                _opened = value;
                _spriteRenderer.sprite = value ? _lightOn : _lightOff;
            }
        }

        private void OnEnable()
        {
            // Enabling shows the off light without changing the stored Opened value.
            _spriteRenderer.sprite = _lightOff;
        }
    }
}
