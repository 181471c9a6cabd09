// Stand-in for Unity's UnityEngine.Screen: a portrait phone display (engine not available here).
namespace UnityEngine
{
    public class Screen
    {
        public static int width => 1080;
        public static int height => 1920;
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }
}
