// Stand-in for UnityEngine.GameObject (Unity engine): activity, tags and component lookup.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityStandIn;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> Components = new();
        internal bool KeptOnLoad;
        private readonly Transform _transform;
        private bool _activeSelf = true;

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            _transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            Attach(_transform);
            Engine.Roots.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
            {
                AddComponent(type);
            }
        }

        /// <summary>
        /// Any string is accepted as a tag here, while Unity throws when the tag is not defined in
        /// its tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public Transform transform => Engine.Alive(this)._transform;

        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy =>
            _activeSelf && (_transform.parent is null || _transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string value) => tag == value;

        public void SetActive(bool value)
        {
            Engine.Alive(this);
            if (_activeSelf == value)
            {
                return;
            }

            var wasActive = activeInHierarchy;
            _activeSelf = value;
            if (wasActive != activeInHierarchy)
            {
                Engine.ActivityChanged(this);
            }
        }

        internal void SetActiveQuietly(bool value) => _activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            foreach (RequireComponent required in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (GetComponent(required.Type) is null)
                {
                    AddComponent(required.Type);
                }
            }

            var component = (Component)Activator.CreateInstance(type, true);
            Cloner.FillDefaults(component);
            Attach(component);
            if (component is MonoBehaviour behaviour && activeInHierarchy)
            {
                Engine.Wake(behaviour);
            }

            return component;
        }

        internal void Attach(Component component)
        {
            component.Owner = this;
            Components.Add(component);
            Engine.Live.Add(component);
        }

        public T GetComponent<T>() => Engine.Alive(this).Components.OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) =>
            Engine.Alive(this).Components.FirstOrDefault(type.IsInstanceOfType);

        public T GetComponentInParent<T>()
        {
            for (var current = transform; current is not null; current = current.parent)
            {
                var found = current.gameObject.GetComponent<T>();
                if (found != null)
                {
                    return found;
                }
            }

            return default;
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            Engine.Hierarchy(this, includeInactive).SelectMany(g => g.Components.OfType<T>()).ToArray();
    }
}
