/*
 * Scene component that injects dependencies into a set of game objects chosen in the inspector,
 * once, when the component wakes.
 */
using Vellenia.GameCore.DI.Helpers;
using UnityEngine;

namespace Vellenia.GameCore.DI
{
    public class SceneInjectionContext : MonoBehaviour
    {
        [SerializeField, Tooltip("Array of game objects that will be injected with dependencies on scene load.")]
        private GameObject[] _injectionTargets;

        private void Awake()
        {
            foreach (var injectionTarget in _injectionTargets)
            {
                // Passes true as the active state, so targets are treated as active whatever their
                // flag in the scene.
                InjectionHelper.InjectToGameObject(injectionTarget, true);
            }
        }
    }
}
