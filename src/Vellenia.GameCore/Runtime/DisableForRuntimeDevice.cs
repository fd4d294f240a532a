/*
 * Deactivates its game object whenever it is enabled on the chosen device type.
 */
using UnityEngine;

namespace Vellenia.GameCore.Runtime
{
    public class DisableForRuntimeDevice : MonoBehaviour
    {
        [SerializeField] private RuntimeDevice _disableFor;

        /// <summary>
        /// Runs on every enable, so the object is hidden again whenever it is reactivated on that
        /// device.
        /// </summary>
        private void OnEnable()
        {
            gameObject.SetActive(!RuntimeHelper.IsRuntimeDevice(_disableFor));
        }
    }
}
