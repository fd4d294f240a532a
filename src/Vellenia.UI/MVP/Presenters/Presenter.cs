using Vellenia.GameCore.DI.Attributes;
using UnityEngine;

namespace Vellenia.UI.MVP.Presenters
{
    public abstract class Presenter : MonoBehaviour, IPresenter
    {
        /// <summary>
        /// Set only through injection. Display, Overlap and DisplayPrevious all dereference it, so
        /// they throw on a presenter that was never injected.
        /// </summary>
        [Inject]
        private MvpManager _mvpManager;
        
        protected MvpManager MvpManager => _mvpManager;

        public void Enable()
        {
            // Enable and Disable switch the whole GameObject, which also runs OnEnable and
            // OnDisable on its components.
            gameObject.SetActive(true);
        }

        public void Disable()
        {
            gameObject.SetActive(false);
        }

        public void Destroy()
        {
            // Unity destroys the GameObject at the end of the frame, so it stays reachable until
            // then.
            Object.Destroy(gameObject);
        }
        
        /// <summary>
        /// Display a presenter. Creates new presenter from provided type and hides the active one. 
        /// </summary>
        /// <typeparam name="TPresenter">Type of a presenter</typeparam>
        /// <returns>Created presenter</returns>
        protected TPresenter Display<TPresenter>() where TPresenter : class, IPresenter
        {
            return _mvpManager.Display<TPresenter>();
        }

        /// <summary>
        /// Display a presenter in overlap mode. Does not destroy or hide the active presenter.
        /// </summary>
        /// <typeparam name="TPresenter">Type of a presenter to be displayed</typeparam>
        /// <returns>Overlaping presenter</returns>
        protected TPresenter Overlap<TPresenter>() where TPresenter : class, IPresenter
        {
            return _mvpManager.Overlap<TPresenter>();
        }

        /// <summary>
        /// Display a presenter displayed before the currently active one. Does nothing if there's no reference
        /// 
        /// Can't be used for overlap mode.
        /// </summary>
        public void DisplayPrevious()
        {
            _mvpManager.DisplayPrevious();
        }
    }
}
