// Stand-in for Unity's UnityEngine.PlayerPrefs, kept in playerprefs.json in the data folder (engine not available here).
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>
    /// Stores only strings, in a JSON file; Unity uses platform storage and also has int and float
    /// keys.
    /// </summary>
    public class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.json");

        private static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();

        public static string GetString(string key, string defaultValue) => Values.TryGetValue(key, out string value) ? value : defaultValue;
        public static void SetString(string key, string value) => Values[key] = value;
        public static void DeleteAll() => Values.Clear();
        public static void Save() => File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values, Formatting.Indented));

        internal static void SaveLoaded()
        {
            if (values != null)
            {
                Save();
            }
        }

        internal static void Reset() => values = null;
    }
}
