// Stand-in for Unity's UnityEngine.Application: a player build on Android (engine not available here).
using System;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public class Application
    {
        internal static bool quitRequested;
        internal static bool offline = Environment.GetEnvironmentVariable("GAME_OFFLINE") == "true";

        public static bool isEditor => false;
        public static RuntimePlatform platform => RuntimePlatform.Android;
        public static NetworkReachability internetReachability => offline ? NetworkReachability.NotReachable : NetworkReachability.ReachableViaLocalAreaNetwork;
        public static SystemLanguage systemLanguage => SystemLanguage.English;
        public static string identifier => "com.example.standin";
        public static int targetFrameRate { get; set; } = -1;

        public static string version
        {
            get
            {
                // Unity reports the bundle version from player settings; here it comes from the
                // assembly named Game, else 1.0.0.
                Version v = AppDomain.CurrentDomain.GetAssemblies().FirstOrDefault(a => a.GetName().Name == "Game")?.GetName().Version ?? new Version(1, 0, 0);
                return v.Major + "." + v.Minor + "." + Math.Max(v.Build, 0);
            }
        }

        public static string persistentDataPath
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("GAME_DATA_DIR");
                if (string.IsNullOrEmpty(dir))
                {
                    dir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".game-standin");
                }
                Directory.CreateDirectory(dir);
                return dir;
            }
        }

        public static string dataPath => Path.Combine(persistentDataPath, "Assets");

        /// <summary>
        /// Quit only raises a flag here, instead of ending the player at once as in Unity.
        /// </summary>
        public static void Quit() => quitRequested = true;

        public static void OpenURL(string url)
        {
            Console.Out.WriteLine("OpenURL: " + url);
            PlayerLoop.appSwitch = true;
        }
    }
}
