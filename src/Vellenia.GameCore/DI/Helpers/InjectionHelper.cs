using System.Reflection;
using Vellenia.GameCore.DI.Attributes;
using UnityEngine;

namespace Vellenia.GameCore.DI.Helpers
{
    public static class InjectionHelper
    {
        /// <summary>
        /// Fills every field marked with <see cref="InjectAttribute"/>, private fields of base classes included;
        /// a null behaviour has nothing to inject
        /// </summary>
        public static void InjectToMonoBehaviour(MonoBehaviour monoBehaviour)
        {
            if (monoBehaviour == null)
            {
                return;
            }

            // GetFields never returns private fields inherited from base classes, so each type in
            // the chain is read with DeclaredOnly. Each field is then visited exactly once.
            for (var type = monoBehaviour.GetType(); type != null; type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (field.GetCustomAttribute<InjectAttribute>() != null)
                    {
                        // Any value the field already holds is overwritten with what GameContext
                        // returns.
                        field.SetValue(monoBehaviour, GameContext.GetService(field.FieldType));
                    }
                }
            }
        }

        /// <summary>
        /// Injects every behaviour of the game object and its children, active or not
        /// </summary>
        /// <param name="gameObject">Injected game object</param>
        /// <param name="activate">Whether to set the game object active afterwards</param>
        public static void InjectToGameObject(GameObject gameObject, bool activate)
        {
            foreach (var monoBehaviour in gameObject.GetComponentsInChildren<MonoBehaviour>(true))
            {
                InjectToMonoBehaviour(monoBehaviour);
            }

            // Activation comes after injection, so an object that was inactive until now runs
            // Awake and OnEnable with its fields already filled.
            if (activate)
            {
                gameObject.SetActive(true);
            }
        }
    }
}
