/*
 * Base for a MonoBehaviour with one static instance. The first component to wake claims Instance,
 * and later duplicates remove themselves. Root objects persist across scene loads, and subclasses
 * put their setup in Init.
 */
using UnityEngine;

namespace Vellenia.GameCore
{
    public abstract class MonoSingleton<T> : MonoBehaviour where T : MonoBehaviour
    {
        private bool _isInstantiated;

        public static T Instance { get; private set; }

        private void Awake()
        {
            if (Instance == null)
            {
                Instance = this as T;
            }
            else if (Instance != this)
            {
                // Destroys only this component, not its game object.
                DestroyImmediate(this);
                return;
            }

            // Keeps Init from running more than once on the same component.
            if (_isInstantiated)
            {
                return;
            }
            
            // dont destroy on load parent only
            if (transform.parent == null)
            {
                // Unity allows DontDestroyOnLoad only on root objects, so children stay tied to
                // their scene.
                DontDestroyOnLoad(gameObject);
            }

            _isInstantiated = true;
            Init();
        }

        protected virtual void OnApplicationQuit()
        {
            // Cleared so the static does not keep pointing at the destroyed component after quit.
            Instance = null;
        }

        protected virtual void Init()
        {
        }
    }
}
