// Stand-in for the scenes and prefabs that are not here: blank objects for unset serialized fields (engine not available here).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class Placeholders
    {
        /// <summary>
        /// Nesting stops after three levels here, while Unity's serializer allows up to ten levels
        /// of nested plain classes.
        /// </summary>
        private const int MaxDepth = 3;
        private static readonly Dictionary<Type, FieldInfo[]> serialized = new Dictionary<Type, FieldInfo[]>();
        private static readonly HashSet<Type> core = new HashSet<Type> { typeof(object), typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour), typeof(Transform), typeof(RectTransform) };

        internal static bool IsStub(Type type) => type.Assembly == typeof(Object).Assembly;

        internal static IEnumerable<FieldInfo> Fields(Type type, Func<FieldInfo, bool> keep)
        {
            for (Type t = type; t != null && !core.Contains(t); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
                {
                    if (keep(f))
                    {
                        yield return f;
                    }
                }
            }
        }

        internal static FieldInfo[] SerializedFields(Type type)
        {
            if (!serialized.TryGetValue(type, out FieldInfo[] fields))
            {
                serialized[type] = fields = Fields(type, IsSerialized).ToArray();
            }
            return fields;
        }

        private static bool IsSerialized(FieldInfo f) => !f.IsInitOnly && !f.IsDefined(typeof(NonSerializedAttribute), false) && SerializableType(f.FieldType)
            && (f.IsPublic || f.CustomAttributes.Any(a => a.AttributeType.Name == "SerializeField"));

        private static bool SerializableType(Type t)
        {
            if (t.IsArray)
            {
                return t.GetArrayRank() == 1 && SerializableType(t.GetElementType());
            }
            if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>))
            {
                return SerializableType(t.GetGenericArguments()[0]);
            }
            return t.IsPrimitive || t.IsEnum || t == typeof(string) || typeof(Object).IsAssignableFrom(t) || t.IsValueType && IsStub(t)
                || t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && t.Namespace?.StartsWith("System") != true;
        }

        internal static void Fill(object target, Transform parent, int depth)
        {
            foreach (FieldInfo f in SerializedFields(target.GetType()))
            {
                if (f.GetValue(target) == null)
                {
                    object blank = Blank(f.FieldType, f.Name, parent, depth);
                    if (blank != null)
                    {
                        f.SetValue(target, blank);
                    }
                }
            }
        }

        private static object Blank(Type t, string name, Transform parent, int depth)
        {
            if (t == typeof(string))
            {
                return "";
            }
            if (t.IsArray)
            {
                return Array.CreateInstance(t.GetElementType(), 0);
            }
            if (t.IsAbstract || t.IsValueType)
            {
                return null;
            }
            // Unity leaves an unassigned GameObject, component, ScriptableObject or other Object
            // reference null. Here a blank object is made instead, with GameObjects placed under
            // parent, so code that reads the field finds an object.
            if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t))
            {
                if (depth >= MaxDepth)
                {
                    return null;
                }
                var go = new GameObject(name) { placeholder = true, placeholderDepth = depth + 1 };
                go.transform.SetParent(parent);
                go.transform.localPosition = Vector3.zero;
                go.transform.localScale = Vector3.one;
                if (parent is RectTransform)
                {
                    go.transform.ToRect();
                }
                return t == typeof(GameObject) ? go : go.AddComponent(t);
            }
            if (typeof(ScriptableObject).IsAssignableFrom(t))
            {
                ScriptableObject asset = ScriptableObject.CreateInstance(t);
                asset.name = name;
                return asset;
            }
            if (t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) == null)
            {
                return null;
            }
            object value = Activator.CreateInstance(t, true);
            if (value is Object obj)
            {
                obj.name = name;
            }
            else if (depth < MaxDepth && !t.IsGenericType)
            {
                Fill(value, parent, depth + 1);
            }
            return value;
        }
    }
}
