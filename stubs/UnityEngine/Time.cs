// Stand-in for Unity's UnityEngine.Time (engine not available here).
namespace UnityEngine
{
    public class Time
    {
        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        /// <summary>
        /// Public in Unity, like frameCount; internal here.
        /// </summary>
        internal static float time { get; set; }
        public static float realtimeSinceStartup { get; internal set; }
        internal static int frameCount { get; set; }
    }
}
