/*
 * Shared settings that every modal applies when configured: a localized title, an optional
 * description and an optional fixed size.
 */
using System;
using UnityEngine.Localization;

namespace Vellenia.UI.Modal.Config
{
    /// <summary>
    /// Base configuration for all modals
    /// </summary>
    [Serializable]
    public abstract class ModalConfiguration
    {
        protected const string Configuration = "Modal Configuration";
        protected const string Localization = "Modal Localization";
        protected const string Sizing = "Sizing";

        /// <summary>
        /// When false, the description object is hidden and Description is not assigned.
        /// </summary>
        public bool EnableDescription;
        public bool OverwriteSizing;

        public LocalizedString Title;
        public LocalizedString Description;

        /// <summary>
        /// Width and Height are used only when OverwriteSizing is set and no enabled content size
        /// fitter controls both axes.
        /// </summary>
        public float Width;
        public float Height;
    }
}
