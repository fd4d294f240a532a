namespace Vellenia.UI.Forms.Controls
{
    /// <summary>
    /// A control of a form, keyed by its name
    /// </summary>
    public interface IFormControl
    {
        object Value { get; }

        string Name { get; }
    }

    public interface IFormControl<out TValueType> : IFormControl
    {
        /// <summary>
        /// Typed view of Value; it hides the untyped object property of IFormControl.
        /// </summary>
        new TValueType Value { get; }
    }
}
