namespace Vellenia.UI.Forms
{
    /// <summary>
    /// A form its controls submit
    /// </summary>
    public interface IFormBehaviour
    {
        /// <summary>
        /// Takes no arguments and returns nothing, so any result goes through the form itself.
        /// </summary>
        void Submit();
    }
}
