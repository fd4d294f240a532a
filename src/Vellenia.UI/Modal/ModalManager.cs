using System;
using Vellenia.UI.Modal.Config;
using UnityEngine;

namespace Vellenia.UI.Modal
{
    /// <summary>
    /// Instantiates modal prefabs under _modalsCanvas and hands each one its configuration. Each
    /// prefab needs the matching Modal component on its root object.
    /// </summary>
    public class ModalManager : MonoBehaviour
    {
        private const string ModalPrefabs = "Modal Prefabs";
        private const string Configuration = "Configuration";

        [Tooltip("Prefab for alert modals")]
        [SerializeField]
        private GameObject _alertModal;
        
        [Tooltip("Prefab for confirm modals")]
        [SerializeField]
        private GameObject _confirmModal;
        
        [Tooltip("Prefab for activity progress modals")]
        [SerializeField]
        private GameObject _activityProgressModal;

        [Tooltip("Transform of the canvases in which the modals should be rendered")]
        [SerializeField]
        private Transform _modalsCanvas;
        
        /// <summary>
        /// Create and display an alert modal.
        /// </summary>
        /// <param name="configuration">Configuration of the alert modal</param>
        /// <returns>Created modal instance</returns>
        public Alert Alert(AlertConfiguration configuration)
        {
            return InstantiateModal<Alert, AlertConfiguration>(_alertModal, configuration);
        }

        /// <summary>
        /// Create and display a confirm modal.
        /// </summary>
        /// <param name="configuration">Configuration of the confirm modal</param>
        /// <returns>Created modal instance</returns>
        public Confirm Confirm(ConfirmConfiguration configuration)
        {
            return InstantiateModal<Confirm, ConfirmConfiguration>(_confirmModal, configuration);
        }
        
        /// <summary>
        /// Create and display an activity progress modal.
        /// </summary>
        /// <param name="configuration">Configuration of the progress modal</param>
        /// <returns>Created modal instance</returns>
        public ActivityProgress ActivityProgress(ActivityProgressConfiguration configuration)
        {
            return InstantiateModal<ActivityProgress, ActivityProgressConfiguration>(_activityProgressModal, configuration);
        }
        
        /// <summary>
        /// Create and display an activity progress modal. Provided modal will be removed before creating a new instance.
        /// </summary>
        /// <param name="configuration">Configuration of the progress modal</param>
        /// <param name="replacedModal">Progress modal to be replaced</param>
        /// <returns>Created modal instance</returns>
        public ActivityProgress ActivityProgress(ActivityProgressConfiguration configuration, ActivityProgress replacedModal)
        {
            // A null replacedModal throws here, before any new modal is created.
            replacedModal.Close();
            
            return ActivityProgress(configuration);
        }

        /// <summary>
        /// GetComponent searches only the root of the new instance. If TComponentType is not there,
        /// component is null, and the assignment throws after the object is already in the scene.
        /// </summary>
        private TComponentType InstantiateModal<TComponentType, TConfigurationType>(GameObject prefab, TConfigurationType configuration) where TComponentType: Modal<TConfigurationType> where TConfigurationType : ModalConfiguration
        {
            // Instantiate with a parent and no position keeps the prefab's local transform values
            // under the canvas.
            var modal = Instantiate(prefab, _modalsCanvas);
            var component = modal.GetComponent<TComponentType>();
            // Assigned after Instantiate, so the modal's Awake and OnEnable have already run
            // without a configuration; only Start and later callbacks see it.
            component.Configuration = configuration;
            
            return component;
        }
    }
}
