/*
 * Boolean form control that reads the on state of a Toggle fetched from the same object in Awake.
 */
using UnityEngine.UI;

namespace Vellenia.UI.Forms.Controls.Toggles
{
    public class ToggleControl : FormControl<bool>
    {
        private Toggle _toggle;

        protected override void Awake()
        {
            base.Awake();
            
            _toggle = GetComponent<Toggle>();
        }

        public override bool Value => _toggle.isOn;
    }
}
