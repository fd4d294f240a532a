/*
 * Radio group form control whose value is the ItemValue of the chosen child item, or empty when
 * none is chosen. Child items report clicks through ButtonClicked, which moves the highlight and
 * raises ValueChanged. EnableByFlags controls which items can be clicked by parsing each item
 * value as a flag. The child list is captured once in Awake, so items added later need
 * ReloadItems.
 */
using Vellenia.GameCore.Helpers;
using UnityEngine;
using UnityEngine.Events;

namespace Vellenia.UI.Forms.Controls.Radio
{
    public class RadioSelectInput : FormControl<string>
    {
        /// <summary>
        /// Event invoked when value changes
        /// </summary>
        [Tooltip("Event invoked when value changes")]
        public UnityEvent<string> ValueChanged;
        private IRadioSelectItem _currentSelectedItem;
        private IRadioSelectItem[] _items;

        protected override void Awake()
        {
            base.Awake();

            ReloadItems();
        }

        public override string Value
        {
            get
            {
                if (_currentSelectedItem != null)
                {
                    return _currentSelectedItem.Value;
                }

                return string.Empty;
            }
        }

        public void ReloadItems()
        {
            _items = GetComponentsInChildren<IRadioSelectItem>();
        }

        public void ButtonClicked(IRadioSelectItem item)
        {
            if (_currentSelectedItem != null)
            {
                _currentSelectedItem.BecomeUnselected();
            }

            // A null item only removes the highlight: the previous item stays recorded as current
            // and no event fires.
            if (item != null)
            {
                _currentSelectedItem = item;
                _currentSelectedItem.BecomeSelected();
                
                // This also fires when the already selected item is clicked again.
                ValueChanged?.Invoke(Value);
            }
        }

        /// <summary>
        /// Every item is first unselected and disabled, then only the items passing the flag test
        /// are enabled again.
        /// </summary>
        public void EnableByFlags(int flags)
        {
            DisableAll();
            var changedSelection = false;
            
            foreach (var item in _items)
            {
                int flagValue;
                // Items whose value does not parse as an int stay disabled.
                if (int.TryParse(item.Value, out flagValue) && flags.IsSet(flagValue))
                {
                    item.BecomeEnabled();

                    // Values are compared, not references, so an enabled item carrying the current
                    // value gets back the highlight that DisableAll removed.
                    if (_currentSelectedItem != null && item.Value == _currentSelectedItem.Value)
                    {
                        changedSelection = true;
                        item.BecomeSelected();
                    }
                }
            }

            // If the current item ended up disabled, or nothing was selected, the selection is
            // dropped and Value returns empty.
            if (!changedSelection)
            {
                _currentSelectedItem = null;
            }
        }

        private void DisableAll()
        {
            foreach (var item in _items)
            {
                item.BecomeUnselected();
                item.BecomeDisabled();
            }
        }
    }
}
