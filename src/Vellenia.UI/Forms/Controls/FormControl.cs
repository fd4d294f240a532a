/*
 * Base for form inputs: on Awake it finds the enclosing form component, and in LateUpdate it
 * submits that form when Return is released while this control's object is the event system's
 * current selection. Subclasses supply the typed Value, which is also exposed untyped so the form
 * can read any control.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Vellenia.UI.Forms.Controls
{
    public abstract class FormControl<TValueType> : MonoBehaviour, IFormControl<TValueType>
    {
        private IFormBehaviour _parentForm;

        protected virtual void Awake()
        {
            _parentForm = GetComponentInParent<IFormBehaviour>();

            if (_parentForm == null)
            {
                // Disabling stops LateUpdate, so a control with no parent form never calls Submit
                // on a null form.
                enabled = false;
            }
        }

        protected virtual void LateUpdate()
        {
            if (Input.GetKeyUp(KeyCode.Return) && IsSelected())
            {
                _parentForm.Submit();
            }
        }

        public abstract TValueType Value { get; }
        object IFormControl.Value => Value;
        public string Name => gameObject.name;

        private bool IsSelected()
        {
            return EventSystem.current.currentSelectedGameObject == gameObject;
        }
    }
}
