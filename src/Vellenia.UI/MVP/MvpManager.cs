using System;
using System.Collections.Generic;
using JetBrains.Annotations;
using Microsoft.Extensions.Logging;
using Vellenia.GameCore.DI;
using Vellenia.GameCore.DI.Attributes;
using Vellenia.UI.MVP.Events;
using Vellenia.UI.MVP.Presenters;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.ResourceManagement.AsyncOperations;

namespace Vellenia.UI.MVP
{
    /// <summary>
    /// Keeps one active presenter at a time, built from prefabs that LoadPresentersAsync loaded.
    /// Overlapped presenters are not tracked here.
    /// </summary>
    public class MvpManager : MonoBehaviour
    {
        public event EventHandler<PresenterChangedEventArgs> PresenterChanged;
        
        [Inject]
        private ILogger<MvpManager> _logger;
        
        [CanBeNull]
        private IPresenter _presenter;
        /// <summary>
        /// Holds a type, not an instance. The replaced presenter is destroyed, so DisplayPrevious
        /// creates a new one.
        /// </summary>
        [CanBeNull]
        private Type _previousPresenter;

        /// <summary>
        /// Keyed by the concrete component type; if two prefabs share a type, the last one loaded
        /// wins.
        /// </summary>
        private readonly Dictionary<Type, GameObject> _presenters = new();
        
        public bool Active => _presenter != null;

        public IPresenter Presenter
        {
            get
            {
                if (_presenter == null)
                {
                    throw new InvalidOperationException("No presenter is active.");
                }

                return _presenter;
            }
        }

        /// <summary>
        /// Must complete before Display or Overlap is called, or those throw KeyNotFoundException.
        /// </summary>
        public AsyncOperationHandle<IList<GameObject>> LoadPresentersAsync()
        {
            var operationHandle = Addressables.LoadAssetsAsync<GameObject>("Presenters");
            operationHandle.Completed += OperationOnCompleted;
            
            return operationHandle;
        }

        private void OperationOnCompleted(AsyncOperationHandle<IList<GameObject>> operation)
        {
            _logger.LogDebug("Found {Count} presenter prefabs", operation.Result.Count);
            
            foreach (var presenterPrefab in operation.Result)
            {
                // A prefab with no IPresenter component is logged and skipped; loading carries on.
                var presenter = presenterPrefab.GetComponent<IPresenter>();
                if (presenter == null)
                {
                    _logger.LogError("Prefab {Name} does not contain a presenter component", presenterPrefab.name);
                    continue;
                }
                
                // GetType gives the concrete class, so Display must be asked for that exact type;
                // a base class or interface is not found.
                _presenters[presenter.GetType()] = presenterPrefab;
            }
            
            _logger.LogInformation("Loaded {Count} presenters", _presenters.Count);
        }

        /// <summary>
        /// Display a presenter. Creates new presenter from provided type and hides the active one. 
        /// </summary>
        /// <typeparam name="TPresenter">Type of a presenter</typeparam>
        /// <returns>Created presenter</returns>
        public TPresenter Display<TPresenter>() where TPresenter : class, IPresenter
        {
            return Display(typeof(TPresenter)) as TPresenter;
        }
        
        /// <summary>
        /// Display a presenter. Creates new presenter from provided type and hides the active one. 
        /// </summary>
        /// <param name="presenterType">Type of a presenter</param>
        /// <returns>Created presenter</returns>
        public IPresenter Display(Type presenterType)
        {
            // Destroying first records the old type, so PresenterChanged receives the presenter
            // just replaced.
            DestroyPreviousPresenter();
            
            _presenter = InstantiatePresenter(presenterType);
            _presenter.Enable();
            PresenterChanged?.Invoke(this, new PresenterChangedEventArgs(_presenter, _previousPresenter));

            return _presenter;
        }
        
        /// <summary>
        /// Display a presenter in overlap mode. Does not destroy or hide the active presenter.
        /// </summary>
        /// <typeparam name="TPresenter">Type of a presenter to be displayed</typeparam>
        /// <param name="disableActive">Indicates whether the active presenter should be disabled if there's any</param>
        /// <returns>Overlaping presenter</returns>
        public TPresenter Overlap<TPresenter>(bool disableActive = false) where TPresenter : class, IPresenter
        {
            return Overlap(typeof(TPresenter), disableActive) as TPresenter;
        }
        
        /// <summary>
        /// Display a presenter in overlap mode. Does not destroy or hide the active presenter.
        /// </summary>
        /// <param name="presenterType">Type of a presenter to be displayed</param>
        /// <param name="disableActive">Indicates whether the active presenter should be disabled if there's any</param>
        /// <returns>Overlaping presenter</returns>
        public IPresenter Overlap(Type presenterType, bool disableActive = false)
        {
            // Never stored in _presenter, so Active, IsActive, With and DestroyActivePresenter
            // ignore it. This class never destroys it.
            var presenter = InstantiatePresenter(presenterType);
            presenter.Enable();
            
            // The active presenter is only disabled: it stays current and Active stays true.
            if (disableActive && Active)
            {
                Presenter.Disable();
            }

            return presenter;
        }

        /// <summary>
        /// Determine if specific presenter is active
        /// </summary>
        /// <typeparam name="TPresenter">Type of the presenter</typeparam>
        /// <returns>True if such presenter is active, false otherwise</returns>
        public bool IsActive<TPresenter>() where TPresenter : class, IPresenter
        {
            return IsActive(typeof(TPresenter));
        }
        
        /// <summary>
        /// Determine if specific presenter is active
        /// </summary>
        /// <param name="type">Type of the presenter</param>
        /// <returns>True if such presenter is active, false otherwise</returns>
        public bool IsActive(Type type)
        {
            if (!Active)
            {
                return false;
            }

            // Exact type match; a subclass of type does not count.
            return Presenter.GetType() == type;
        }
        
        /// <summary>
        /// Display a presenter displayed before the currently active one. Does nothing if there's no reference
        /// 
        /// Can't be used for overlap mode.
        /// </summary>
        public void DisplayPrevious()
        {
            if (_previousPresenter == null)
            {
                return;
            }
            
            // Display sets _previousPresenter to the one it just replaced. Clearing it afterwards
            // makes a second call do nothing instead of switching back.
            Display(_previousPresenter);
            _previousPresenter = null;
        }

        /// <summary>
        /// Destroy the currently active presenter
        /// </summary>
        public void DestroyActivePresenter()
        {
            // Still records the destroyed type, so DisplayPrevious can bring it back.
            DestroyPreviousPresenter();
        }

        /// <summary>
        /// Execute specified callback if currently a presenter of some type is displayed
        /// </summary>
        /// <param name="callback">Callback</param>
        /// <typeparam name="TPresenter">Type of a presenter</typeparam>
        /// <returns>True if specific presenter is active, false if not</returns>
        public bool With<TPresenter>(Action<TPresenter> callback) where TPresenter : class, IPresenter
        {
            if (!Active) {
                return false;
            }

            // Exact type match, as in IsActive; a subclass of TPresenter is not passed to the
            // callback.
            if (Presenter.GetType() != typeof(TPresenter))
            {
                return false;
            }

            callback(Presenter as TPresenter);
            return true;
        }

        private IPresenter InstantiatePresenter(Type presenterType)
        {
            if (!_presenters.TryGetValue(presenterType, out var prefab))
            {
                throw new KeyNotFoundException($"Presenter of type {presenterType} was not found.");
            }
            
            var presenterObj = Injection.Instantiate(prefab, transform);
            // The instance is named after its type, so it shows under that name in the hierarchy.
            presenterObj.name = presenterType.Name;
            
            var presenter = presenterObj.GetComponent(presenterType) as IPresenter;

            if (presenter == null)
            {
                throw new InvalidOperationException($"Presenter of type {presenterType} does not implement {nameof(IPresenter)} interface.");
            }

            return presenter;
        }

        private void DestroyPreviousPresenter()
        {
            if (!Active)
            {
                return;
            }
            
            _previousPresenter = Presenter.GetType();
            Presenter.Destroy();
            _presenter = null;
        }
    }
}
