/*
 * Settings for a single-button alert: the button's localized label and the event fired when the
 * alert is confirmed.
 */
using System;
using UnityEngine.Events;
using UnityEngine.Localization;

namespace Vellenia.UI.Modal.Config
{
    [Serializable]
    public class AlertConfiguration : ModalConfiguration
    {
        private const string Events = "Events";
        public LocalizedString ButtonLabel;
        public UnityEvent Confirmed;
    }
}
