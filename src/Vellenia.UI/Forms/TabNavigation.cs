/*
 * Moves keyboard focus through the Selectable children captured in Awake. Releasing Tab moves to
 * the next one and Shift+Tab to the previous one, wrapping at both ends. The index changes only
 * through moves made here or the selection on enable, not through mouse clicks, so Tab continues
 * from the last index this component set.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Vellenia.UI.Forms
{
    [AddComponentMenu("Vellenia/UI/Tab Navigation")]
    public class TabNavigation : MonoBehaviour
    {
        [Tooltip("Indicates selection of an element in container on enable action.")]
        public bool SelectOnEnable;
        [Tooltip("Forces a selection of an element")]
        public Selectable SelectedItem;
        
        private int _currentIndex;
        private Selectable[] _selectables;

        private void Awake()
        {
            _selectables = GetComponentsInChildren<Selectable>();
        }

        private void LateUpdate()
        {
            if (!Input.GetKeyUp(KeyCode.Tab))
            {
                return;
            }

            // Only left Shift is checked.
            if (Input.GetKey(KeyCode.LeftShift))
            {
                NavigateUp();
                
                return;
            }
            
            NavigateDown();
        }

        private void OnEnable()
        {
            if (!SelectOnEnable)
            {
                return;
            }
            
            if (SelectedItem == null)
            {
                _currentIndex = 0;
                // First throws if there are no Selectable children.
                _selectables.First().Select();
                
                return;
            }

            // If SelectedItem is not among the children, IndexOf gives -1, so the next Tab goes to
            // index 0 and Shift+Tab wraps to the last item.
            _currentIndex = _selectables.ToList().IndexOf(SelectedItem);
            SelectedItem.Select();
        }

        private void NavigateDown()
        {
            _currentIndex++;
            
            // Example with three selectables: index 2 becomes 3, exceeds 2 and wraps to 0.
            if (_currentIndex > _selectables.Length - 1)
            {
                _currentIndex = 0;
            }
            
            _selectables[_currentIndex].Select();
        }

        private void NavigateUp()
        {
            _currentIndex--;
            
            if (_currentIndex < 0)
            {
                _currentIndex = _selectables.Length - 1;
            }
            
            _selectables[_currentIndex].Select();
        }
    }
}
