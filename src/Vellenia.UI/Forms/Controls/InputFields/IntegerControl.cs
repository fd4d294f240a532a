/*
 * Integer input control that limits the field to integer content and reads it back as an int.
 */
using TMPro;

namespace Vellenia.UI.Forms.Controls.InputFields
{
    public class IntegerControl : InputFieldControl<int>
    {
        /// <summary>
        /// Empty or unparsable text, such as a lone minus sign or a number beyond int range, yields
        /// 0.
        /// </summary>
        public override int Value => int.TryParse(InputField.text, out var value) ? value : 0;

        protected override void Awake()
        {
            base.Awake();

            InputField.contentType = TMP_InputField.ContentType.IntegerNumber;
        }
    }
}
