/*
 * Instantiates prefabs so that dependencies are injected before the clone's components start. Each
 * overload deactivates the original, clones it, hands the clone to InjectionHelper, then restores
 * the original's active flag. Because the original is inactive at clone time, the clone also
 * starts inactive, so Unity runs none of its Awake or OnEnable callbacks before injection.
 */
using Vellenia.GameCore.DI.Helpers;
using UnityEngine;

namespace Vellenia.GameCore.DI
{
    public static class Injection
    {
        public static GameObject Instantiate(GameObject original)
        {
            // Must run before Object.Instantiate, because the clone copies the original's active
            // flag at the moment of cloning.
            var wasActive = BeforeInstantiate(original);
            var instance = Object.Instantiate(original);
            // The original's earlier active state goes to the helper, which is the only place that
            // can act on it for the clone.
            InjectionHelper.InjectToGameObject(instance, wasActive);
            // Restores the original, so a prefab that was active stays active after the call and
            // an inactive one stays inactive.
            AfterInstantiate(original, wasActive);

            return instance;
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            var wasActive = BeforeInstantiate(original);
            var instance = Object.Instantiate(original, parent);
            InjectionHelper.InjectToGameObject(instance, wasActive);
            AfterInstantiate(original, wasActive);

            return instance;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            var wasActive = BeforeInstantiate(original);
            var instance = Object.Instantiate(original, position, rotation);
            InjectionHelper.InjectToGameObject(instance, wasActive);
            AfterInstantiate(original, wasActive);

            return instance;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation,
            Transform parent)
        {
            var wasActive = BeforeInstantiate(original);
            var instance = Object.Instantiate(original, position, rotation, parent);
            InjectionHelper.InjectToGameObject(instance, wasActive);
            AfterInstantiate(original, wasActive);

            return instance;
        }
        
        public static GameObject Instantiate(GameObject original, Transform parent, bool instantiateInWorldSpace)
        {
            var wasActive = BeforeInstantiate(original);
            var instance = Object.Instantiate(original, parent, instantiateInWorldSpace);
            InjectionHelper.InjectToGameObject(instance, wasActive);
            AfterInstantiate(original, wasActive);
            
            return instance;
        }

        /// <summary>
        /// Returns activeSelf rather than activeInHierarchy, so the flag can be restored exactly
        /// even when a parent is inactive.
        /// </summary>
        private static bool BeforeInstantiate(GameObject original)
        {
            var active = original.activeSelf;
            original.SetActive(false);

            return active;
        }

        private static void AfterInstantiate(GameObject original, bool wasPrefabActive)
        {
            original.SetActive(wasPrefabActive);
        }
    }
}
