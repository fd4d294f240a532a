/*
 * Text input control whose value is the raw field text, unparsed.
 */
namespace Vellenia.UI.Forms.Controls.InputFields
{
    public class StringControl : InputFieldControl<string>
    {
        public override string Value => InputField.text;
    }
}
