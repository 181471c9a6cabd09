// Stand-in for Unity's UnityEngine.Resources: text files shipped in Resources/, blank prefabs and art (engine not available here).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Resources
    {
        private static readonly Dictionary<string, Object> loaded = new Dictionary<string, Object>();
        private static string Root => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Unity returns null when nothing exists at the path; here only TextAsset is looked up on
        /// disk, other types using the path just as a name, so a missing asset need not give null.
        /// </summary>
        public static T Load<T>(string path) where T : Object
        {
            string key = typeof(T).FullName + ":" + path;
            if (!loaded.TryGetValue(key, out Object asset) || asset == null)
            {
                loaded[key] = asset = Make(typeof(T), path);
            }
            return (T)asset;
        }

        public static T[] LoadAll<T>(string path) where T : Object
        {
            string dir = Path.Combine(Root, path);
            return Directory.Exists(dir)
                ? Directory.GetFiles(dir).Select(f => Load<T>(Path.Combine(path, Path.GetFileNameWithoutExtension(f)))).Where(a => a != null).ToArray()
                : new T[0];
        }

        private static Object Make(Type type, string path)
        {
            string name = Path.GetFileName(path);
            if (type == typeof(GameObject))
            {
                return PlayerLoop.NewAsset(name);
            }
            if (type == typeof(TextAsset))
            {
                string dir = Path.GetDirectoryName(Path.Combine(Root, path));
                string file = Directory.Exists(dir) ? Directory.GetFiles(dir, name + ".*").FirstOrDefault() : null;
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = name };
            }
            Object asset = typeof(ScriptableObject).IsAssignableFrom(type) ? ScriptableObject.CreateInstance(type)
                : type.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null ? (Object)Activator.CreateInstance(type, true) : null;
            if (asset != null)
            {
                asset.name = name;
            }
            return asset;
        }

        internal static void Reset() => loaded.Clear();
    }
}
