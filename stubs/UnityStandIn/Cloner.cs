// Stand-in for Unity's serializer as Instantiate and scene loading use it (Unity engine): components are created
// anew and their serialized fields copied, references into the copied hierarchy pointing at the copy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

namespace UnityStandIn
{
    internal static class Cloner
    {
        private const int MaxDepth = 10;

        internal static T Instantiate<T>(T original, Transform parent, bool worldSpace, (Vector3, Quaternion)? pose)
            where T : Object
        {
            var source = original as GameObject ?? (original as Component)?.gameObject
                ?? throw new NotSupportedException($"Instantiate of {original?.GetType().Name} is not supported");
            var map = new Dictionary<Object, Object>();
            var clone = Build(new[] { source }, parent, map)[0];
            clone.name = source.name + "(Clone)";
            if (pose is var (position, rotation))
            {
                clone.transform.position = position;
                clone.transform.rotation = rotation;
            }
            else if (worldSpace)
            {
                clone.transform.position = source.transform.position;
            }

            Activate(clone);
            return (T)map[original];
        }

        internal static void LoadScene(GameObject[] roots)
        {
            var clones = Build(roots, null, new Dictionary<Object, Object>());
            clones.ForEach(Activate);
        }

        private static void Activate(GameObject clone)
        {
            if (clone.activeInHierarchy)
            {
                Engine.ActivityChanged(clone);
            }
        }

        private static List<GameObject> Build(IEnumerable<GameObject> sources, Transform parent, Dictionary<Object, Object> map)
        {
            var clones = sources.Select(s => Create(s, parent, map)).ToList();
            foreach (var (source, target) in map.Where(p => p.Key is Component).ToList())
            {
                CopyFields(source, target, source.GetType(), map, 0);
            }

            return clones;
        }

        private static GameObject Create(GameObject source, Transform parent, Dictionary<Object, Object> map)
        {
            var clone = source.transform is RectTransform
                ? new GameObject(source.name, typeof(RectTransform))
                : new GameObject(source.name);
            clone.tag = source.tag;
            clone.SetActiveQuietly(source.activeSelf);
            clone.transform.SetParent(parent, false);
            clone.transform.localPosition = source.transform.localPosition;
            clone.transform.rotation = source.transform.rotation;
            map[source] = clone;
            map[source.transform] = clone.transform;
            foreach (var component in source.Components.Where(c => c is not Transform))
            {
                var copy = (Component)Activator.CreateInstance(component.GetType(), true);
                clone.Attach(copy);
                map[component] = copy;
            }

            foreach (var child in source.transform.Children.ToList())
            {
                Create(child.gameObject, clone.transform, map);
            }

            return clone;
        }

        private static IEnumerable<FieldInfo> SerializedFields(Type type)
        {
            for (; type != null && type != typeof(Component) && type != typeof(object); type = type.BaseType)
            {
                foreach (var field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!field.IsInitOnly && !field.IsNotSerialized && IsSerializable(field.FieldType)
                        && (field.IsPublic || field.IsDefined(typeof(SerializeField))))
                    {
                        yield return field;
                    }
                }
            }
        }

        private static bool IsSerializable(Type type, bool element = false)
        {
            if (type.IsPrimitive || type.IsEnum || type == typeof(string) || typeof(Object).IsAssignableFrom(type))
            {
                return true;
            }

            if (type.IsArray)
            {
                return !element && type.GetArrayRank() == 1 && IsSerializable(type.GetElementType(), true);
            }

            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return !element && IsSerializable(type.GetGenericArguments()[0], true);
            }

            return !type.IsAbstract && !type.IsInterface && (type.Attributes & TypeAttributes.Serializable) != 0
                   && !typeof(Delegate).IsAssignableFrom(type) && !(type.Namespace ?? "").StartsWith("System");
        }

        private static void CopyFields(object source, object target, Type type, Dictionary<Object, Object> map, int depth)
        {
            foreach (var field in SerializedFields(type))
            {
                field.SetValue(target, Copy(field.GetValue(source), field.FieldType, map, depth));
            }
        }

        private static object Copy(object value, Type type, Dictionary<Object, Object> map, int depth)
        {
            switch (value)
            {
                // A null array, list or serializable class stays null in the copy, while Unity's
                // serializer gives the instantiated copy an empty array, list or instance.
                case null:
                    return null;
                case Object reference:
                    return map.TryGetValue(reference, out var retargeted) ? retargeted : reference;
                case string or Enum:
                    return value;
                case Array array:
                    var elementType = type.GetElementType();
                    var arrayCopy = Array.CreateInstance(elementType, array.Length);
                    for (var i = 0; i < array.Length; i++)
                    {
                        arrayCopy.SetValue(Copy(array.GetValue(i), elementType, map, depth + 1), i);
                    }

                    return arrayCopy;
                case IList list:
                    var listCopy = (IList)Activator.CreateInstance(type);
                    foreach (var item in list)
                    {
                        listCopy.Add(Copy(item, type.GetGenericArguments()[0], map, depth + 1));
                    }

                    return listCopy;
            }

            if (type.IsPrimitive || depth >= MaxDepth)
            {
                return type.IsPrimitive ? value : null;
            }

            var copy = Activator.CreateInstance(type, true);
            CopyFields(value, copy, type, map, depth + 1);
            return copy;
        }

        /// <summary>Gives a new component the values Unity's serializer would: no null serializable class, array or list.</summary>
        internal static void FillDefaults(Component component)
        {
            foreach (var field in SerializedFields(component.GetType()).Where(f => f.GetValue(component) is null))
            {
                var type = field.FieldType;
                if (type.IsArray)
                {
                    field.SetValue(component, Array.CreateInstance(type.GetElementType(), 0));
                }
                else if (type != typeof(string) && !typeof(Object).IsAssignableFrom(type))
                {
                    field.SetValue(component, Activator.CreateInstance(type, true));
                }
            }
        }
    }
}
