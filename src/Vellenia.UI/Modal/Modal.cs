/*
 * Defines a generic modal base and three concrete modals. Setting Configuration is what
 * initialises a modal: the setter applies the title and description, then calls the virtual Init.
 * Subclasses apply their own labels or content in Init after the base Init handles optional
 * sizing. Button handlers invoke the configured events and then Close, which destroys the object
 * and raises Closed. Configuration must be set before any button is clicked, since the handlers
 * read it.
 */
using System;
using Vellenia.UI.Modal.Config;
using UnityEngine;
using UnityEngine.Localization;
using UnityEngine.Localization.Components;
using UnityEngine.UI;

namespace Vellenia.UI.Modal
{
    /// <summary>
    /// Modal displaying an activity object while some work is in progress
    /// </summary>
    public class ActivityProgress : Modal<ActivityProgressConfiguration>
    {
        protected override void Init(ActivityProgressConfiguration configuration)
        {
            base.Init(configuration);
            
            // The activity object becomes a child of the modal, so it is destroyed together with
            // the modal.
            Instantiate(configuration.ActivityObject, transform);
        }
    }

    /// <summary>
    /// Simple alert modal with only one "Confirm" button 
    /// </summary>
    public class Alert : Modal<AlertConfiguration>
    {
        /// <summary>
        /// Instance of button for explicit action to close the modal
        /// </summary>
        [SerializeField]
        [Tooltip("Instance of button for explicit action to close the modal")]
        private Button _confirmButton;
        
        [SerializeField]
        [Tooltip("Localized label of the button")]
        private LocalizeStringEvent _buttonLabel;
        private LocalizedString ButtonLabel { set => _buttonLabel.StringReference = value; }

        /// <summary>
        /// Tying the listener to enable state keeps it from being added twice when the object is
        /// enabled again.
        /// </summary>
        private void OnEnable()
        {
            _confirmButton.onClick.AddListener(ConfirmButtonOnClick);
        }

        private void OnDisable()
        {
            _confirmButton.onClick.RemoveListener(ConfirmButtonOnClick);
        }

        private void ConfirmButtonOnClick()
        {
            // The callback runs before Close, and Closed is raised after it.
            Configuration.Confirmed?.Invoke();
            Close();
        }

        protected override void Init(AlertConfiguration configuration)
        {
            base.Init(configuration);
            
            ButtonLabel = configuration.ButtonLabel;
        }
    }
    
    /// <summary>
    /// Simple confirmation modal with OK and Cancel options
    /// </summary>
    public class Confirm : Modal<ConfirmConfiguration>
    {
        /// <summary>
        /// Label for confirmation button 
        /// </summary>
        [SerializeField]
        [Tooltip("Label of the confirmation button")]
        private LocalizeStringEvent _confirmLabel;
        
        /// <summary>
        /// Label for cancel button
        /// </summary>
        [SerializeField]
        [Tooltip("Label of the cancellation button")]
        private LocalizeStringEvent _cancelLabel;
        
        /// <summary>
        /// Instance of the confirm button
        /// </summary>
        [SerializeField]
        [Tooltip("Instance of the confirm button")]
        private Button _confirmButton;
        
        /// <summary>
        /// Instance of the cancel button
        /// </summary>
        [SerializeField]
        [Tooltip("Instance of the cancel button")]
        private Button _cancelButton;
        
        private LocalizedString ConfirmLabel { set => _confirmLabel.StringReference = value; }
        private LocalizedString CancelLabel { set => _cancelLabel.StringReference = value; }

        protected override void Init(ConfirmConfiguration configuration)
        {
            base.Init(configuration);
            
            ConfirmLabel = configuration.ConfirmLabel;
            CancelLabel = configuration.CancelLabel;
        }

        private void OnEnable()
        {
            _confirmButton.onClick.AddListener(ConfirmButtonOnClick);
            _cancelButton.onClick.AddListener(CancelButtonOnClick);
        }

        private void OnDisable()
        {
            _confirmButton.onClick.RemoveListener(ConfirmButtonOnClick);
            _cancelButton.onClick.RemoveListener(CancelButtonOnClick);
        }
        
        /// <summary>
        /// Callback for cancel button click
        /// </summary>
        private void CancelButtonOnClick()
        {
            // As with confirm, the configured event runs first, if set, and Close follows.
            Configuration.Cancel?.Invoke();
            Close();
        }

        /// <summary>
        /// Callback for confirm button click
        /// </summary>
        private void ConfirmButtonOnClick()
        {
            Configuration.Confirm?.Invoke();
            Close();
        }
    }

    public abstract class Modal<TConfigurationType> : MonoBehaviour where TConfigurationType : ModalConfiguration
    {
        protected const string ConfigurationGroupLabel = "Object References";
        
        private TConfigurationType _configuration;

        public event EventHandler Closed;
        
        public LocalizedString Title { set => _title.StringReference = value; }
        public LocalizedString Description { set => _description.StringReference = value; }
        /// <summary>
        /// This only shows or hides the description object and leaves its string as it was.
        /// </summary>
        public bool EnableDescription { set => _description.gameObject.SetActive(value); }

        [SerializeField]
        private LocalizeStringEvent _title;
        [SerializeField]
        private LocalizeStringEvent _description;

        public TConfigurationType Configuration
        {
            get => _configuration;

            set
            {
                _configuration = value;

                Title = value.Title;
                EnableDescription = value.EnableDescription;

                // When the description is disabled, it keeps whatever string the prefab already
                // had.
                if (value.EnableDescription)
                {
                    Description = value.Description;
                }
                
                // Init runs last, so overrides see the stored configuration and the base texts
                // already applied.
                Init(value);
            }
        }

        /// <summary>
        /// Close the modal
        /// </summary>
        public void Close()
        {
            // Unity defers Destroy to the end of the frame, so Closed subscribers can still reach
            // the modal object.
            Destroy(gameObject);
            
            Closed?.Invoke(this, null);
        }

        protected virtual void Init(TConfigurationType configuration)
        {
            if (configuration.OverwriteSizing)
            {
                OverwriteModalSizing(configuration);
            }
        }

        private void OverwriteModalSizing(TConfigurationType configuration)
        {
            // If content size fitter component is defined and enabled the modal size is handle by it and should not be overwritten
            var fitter = GetComponent<ContentSizeFitter>();

            // Sizing is skipped only when an enabled fitter constrains both axes. A fitter that
            // leaves either axis unconstrained still lets the configured size apply.
            if (fitter != null && fitter.enabled && fitter.horizontalFit != ContentSizeFitter.FitMode.Unconstrained && fitter.verticalFit != ContentSizeFitter.FitMode.Unconstrained)
            {
                return;
            }
            
            // sizeDelta equals the real size only when the anchors meet at one point. With
            // stretched anchors it is added to the anchored area.
            GetComponent<RectTransform>().sizeDelta = new Vector2(configuration.Width, configuration.Height);
        }
    }
}
