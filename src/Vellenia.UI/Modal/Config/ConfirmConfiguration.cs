using System;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace Vellenia.UI.Modal.Config
{
    /// <summary>
    /// Configuration for confirm modal
    /// </summary>
    [Serializable]
    public class ConfirmConfiguration : ModalConfiguration
    {
        /// <summary>
        /// Inherits Title, Description and sizing from ModalConfiguration, and adds two button
        /// labels with their matching events.
        /// </summary>
        private const string Events = "Events";
        
        /// <summary>
        /// Localized confirmation message
        /// </summary>
        public LocalizedString ConfirmLabel;
        
        /// <summary>
        /// Localized cancel message
        /// </summary>
        public LocalizedString CancelLabel;

        /// <summary>
        /// Event invoked on confirmation
        /// </summary>
        public UnityEvent Confirm;

        /// <summary>
        /// Event invoked on cancellation
        /// </summary>
        public UnityEvent Cancel;
    }
}
