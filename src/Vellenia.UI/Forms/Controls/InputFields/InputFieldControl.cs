/*
 * Adds a cached TMP input field to the form control base. The base Awake runs first so the parent
 * form is found before the field is read.
 */
using TMPro;
using UnityEngine;

namespace Vellenia.UI.Forms.Controls.InputFields
{
    [RequireComponent(typeof(TMP_InputField))]
    public abstract class InputFieldControl<TValueType> : FormControl<TValueType>
    {
        protected TMP_InputField InputField;

        protected override void Awake()
        {
            base.Awake();

            InputField = GetComponent<TMP_InputField>();
        }
    }
}
