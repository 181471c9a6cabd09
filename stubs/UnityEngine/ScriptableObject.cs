// Stand-in for Unity's UnityEngine.ScriptableObject (engine not available here).
using System;

namespace UnityEngine
{
    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject => (T)CreateInstance(typeof(T));

        public static ScriptableObject CreateInstance(Type type)
        {
            var asset = (ScriptableObject)Activator.CreateInstance(type, true);
            PlayerLoop.Send(asset, "Awake");
            PlayerLoop.Send(asset, "OnEnable");
            return asset;
        }
    }
}
