using System;
using UnityEngine;

namespace Vellenia.UI.Modal.Config
{
    /// <summary>
    /// Configuration for activity progress modal
    /// </summary>
    [Serializable]
    public class ActivityProgressConfiguration : ModalConfiguration
    {
        /// <summary>
        /// The only field this modal adds to the shared base configuration.
        /// </summary>
        public GameObject ActivityObject;
    }
}
