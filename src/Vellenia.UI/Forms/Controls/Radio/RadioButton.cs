/*
 * One option of a radio group. On Start it finds the enclosing RadioSelectInput, prepares a
 * highlighted copy of its button colors and reports clicks to the group. The group then calls back
 * through the Become methods to switch the highlight and whether the button can be clicked.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Vellenia.UI.Forms.Controls.Radio
{
    [RequireComponent(typeof(Button))]
    public class RadioButton : MonoBehaviour, IRadioSelectItem
    {
        [Tooltip("Highlited background color when this item is selected")]
        public Color SelectedColor = Color.green;
        [Tooltip("Value of this item")]
        public string ItemValue = string.Empty;

        private Button _button;
        private ColorBlock _normalColorBlock;
        private RadioSelectInput _parent;
        private ColorBlock _selectedColorBlock;
        
        private void Start()
        {
            _parent = GetComponentInParent<RadioSelectInput>();
            
            // Returning here leaves _button unset and adds no click listener.
            if (_parent is null)
            {
                enabled = false;
                return;
            }

            // This runs in Start, after the group's Awake has already collected its items.
            _button = GetComponent<Button>();
            _normalColorBlock = _button.colors;
            // ColorBlock is a struct, so this assignment copies it, and editing the selected copy
            // leaves the normal colors intact.
            _selectedColorBlock = _normalColorBlock;
            _selectedColorBlock.normalColor = SelectedColor;
            // Both the normal and the selected state use the highlight, so it stays visible after
            // focus moves to another object.
            _selectedColorBlock.selectedColor = SelectedColor;

            _button.onClick.AddListener(OnClick);
        }

        public string Value => ItemValue;

        public void BecomeDisabled()
        {
            _button.interactable = false;
        }

        public void BecomeSelected()
        {
            _button.colors = _selectedColorBlock;
        }

        public void BecomeUnselected()
        {
            _button.colors = _normalColorBlock;
        }

        public void BecomeEnabled()
        {
            _button.interactable = true;
        }

        private void OnClick()
        {
            _parent.ButtonClicked(this);
        }
    }
}
