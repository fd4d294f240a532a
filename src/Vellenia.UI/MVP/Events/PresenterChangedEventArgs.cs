using System;
using Vellenia.UI.MVP.Presenters;

namespace Vellenia.UI.MVP.Events
{
    /// <summary>
    /// Carries the new presenter instance but only the type of the previous one.
    /// </summary>
    public class PresenterChangedEventArgs : EventArgs
    {
        public PresenterChangedEventArgs(
            IPresenter presenter, 
            Type previousPresenterType
        ) {
            Presenter = presenter;
            PreviousPresenterType = previousPresenterType;
        }
        
        public IPresenter Presenter { get; }

        public Type PreviousPresenterType { get; }
        
        /// <summary>
        /// Determine if newly defined presenter is of the specified type
        /// </summary>
        /// <typeparam name="TPresenter">Type of a presenter</typeparam>
        /// <returns>True if presenters are equal</returns>
        public bool IsOfType<TPresenter>()
        {
            return IsOfType(typeof(TPresenter));
        }
        
        /// <summary>
        /// Determine if newly defined presenter is of the specified type
        /// </summary>
        /// <param name="presenterType">Type of a presenter</param>
        /// <returns>True if presenters are equal</returns>
        public bool IsOfType(Type presenterType)
        {
            // Exact type match: a presenter of a subclass of presenterType returns false. This
            // throws if Presenter is null.
            return Presenter.GetType() == presenterType;
        }
    }
}
