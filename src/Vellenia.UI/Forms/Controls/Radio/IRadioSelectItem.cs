namespace Vellenia.UI.Forms.Controls.Radio
{
    /// <summary>
    /// An item of <see cref="RadioSelectInput"/>
    /// </summary>
    public interface IRadioSelectItem
    {
        string Value { get; }

        /// <summary>
        /// Enabling and disabling set interactivity; selecting and unselecting only change the
        /// look.
        /// </summary>
        void BecomeEnabled();

        void BecomeDisabled();

        void BecomeSelected();

        void BecomeUnselected();
    }
}
