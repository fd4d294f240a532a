namespace Vellenia.UI.MVP.Presenters
{
    /// <summary>
    /// A presenter displayed by <see cref="MvpManager"/>
    /// </summary>
    public interface IPresenter
    {
        void Enable();

        void Disable();

        /// <summary>
        /// MvpManager drops its reference right after Destroy, so a destroyed presenter is never
        /// shown again.
        /// </summary>
        void Destroy();
    }
}
