// Stand-in for Unity's Object.Instantiate: deep clone of a hierarchy with its references re-pointed (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class ObjectCloner
    {
        private static readonly Dictionary<Type, FieldInfo[]> copied = new Dictionary<Type, FieldInfo[]>();

        internal static Object Clone(Object original)
        {
            if (original is Component component)
            {
                var map = CloneTree(component.gameObject);
                return (Object)map[component];
            }
            if (original is GameObject go)
            {
                return (Object)CloneTree(go)[go];
            }
            // Any other Object, such as a ScriptableObject, is a shallow MemberwiseClone here, so
            // its reference fields stay shared; Unity copies such objects through serialization.
            var copy = (Object)typeof(object).GetMethod("MemberwiseClone", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(original, null);
            copy.name = original.name + "(Clone)";
            return copy;
        }

        private static Dictionary<object, object> CloneTree(GameObject original)
        {
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            var pairs = new List<(Component, Component)>();
            GameObject root = CloneObject(original, null, map, pairs);
            root.name = original.name + "(Clone)";
            root.transform.localPosition = original.transform.position;
            root.transform.localRotation = original.transform.rotation;
            foreach ((Component from, Component to) in pairs)
            {
                foreach (FieldInfo f in CopiedFields(from.GetType()))
                {
                    f.SetValue(to, Copy(f.GetValue(from), map));
                }
            }
            PlayerLoop.Ready(pairs.Select(p => p.Item2).ToList());
            return map;
        }

        private static GameObject CloneObject(GameObject from, Transform parent, Dictionary<object, object> map, List<(Component, Component)> pairs)
        {
            var go = new GameObject(from.name) { selfActive = from.selfActive, placeholder = from.placeholder, placeholderDepth = from.placeholderDepth };
            if (from.transform is RectTransform rect)
            {
                go.transform.ToRect().offsetMax = rect.offsetMax;
            }
            if (parent != null)
            {
                PlayerLoop.RemoveRoot(go);
                go.transform.parentTransform = parent;
                parent.children.Add(go.transform);
            }
            go.transform.localPosition = from.transform.localPosition;
            go.transform.localRotation = from.transform.localRotation;
            go.transform.localScale = from.transform.localScale;
            map[from] = go;
            map[from.transform] = go.transform;
            foreach (Component c in from.components)
            {
                if (c is Transform || c.destroyed)
                {
                    continue;
                }
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.owner = go;
                go.components.Add(clone);
                if (c is Behaviour behaviour)
                {
                    ((Behaviour)clone).isEnabled = behaviour.isEnabled;
                }
                if (clone is MonoBehaviour mono)
                {
                    PlayerLoop.behaviours.Add(mono);
                }
                map[c] = clone;
                pairs.Add((c, clone));
            }
            foreach (Transform child in from.transform.children)
            {
                CloneObject(child.owner, go.transform, map, pairs);
            }
            return go;
        }

        private static FieldInfo[] CopiedFields(Type type)
        {
            if (!copied.TryGetValue(type, out FieldInfo[] fields))
            {
                var serialized = new HashSet<FieldInfo>(Placeholders.SerializedFields(type));
                copied[type] = fields = Placeholders.Fields(type, f => !f.IsLiteral && (serialized.Contains(f) || Placeholders.IsStub(f.DeclaringType)) && !typeof(Delegate).IsAssignableFrom(f.FieldType)).ToArray();
            }
            return fields;
        }

        private static object Copy(object value, Dictionary<object, object> map)
        {
            if (value == null || value is string || value.GetType().IsValueType || value is Delegate)
            {
                return value is Delegate ? null : value;
            }
            // A plain class instance reached twice maps to one shared copy here. Unity's
            // serializer gives each field its own copy unless SerializeReference is used.
            if (map.TryGetValue(value, out object mapped))
            {
                return mapped;
            }
            if (value is Object || value.GetType().Namespace?.StartsWith("System") == true && !(value is IList))
            {
                return value;
            }
            if (value is Array array)
            {
                var copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                map[value] = copy;
                for (int i = 0; i < array.Length; i++)
                {
                    copy.SetValue(Copy(array.GetValue(i), map), i);
                }
                return copy;
            }
            if (value is IList list)
            {
                var copy = (IList)Activator.CreateInstance(value.GetType());
                map[value] = copy;
                foreach (object item in list)
                {
                    if (!(item is Delegate))
                    {
                        copy.Add(Copy(item, map));
                    }
                }
                return copy;
            }
            Type type = value.GetType();
            object clone = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
                ? Activator.CreateInstance(type, true) : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            map[value] = clone;
            foreach (FieldInfo f in CopiedFields(type))
            {
                f.SetValue(clone, Copy(f.GetValue(value), map));
            }
            return clone;
        }
    }
}
