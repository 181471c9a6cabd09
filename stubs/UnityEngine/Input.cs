// Stand-in for Unity's UnityEngine.Input, fed by the device (engine not available here).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Input
    {
        // Keys held, and those of them that went down this frame.
        internal static readonly HashSet<KeyCode> keysHeld = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        internal static Touch[] currentTouches = new Touch[0];
        internal static bool mouseDown, mouseHeld, mouseUp;

        public static bool GetKey(KeyCode key) => keysHeld.Contains(key);
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
        /// <summary>
        /// Only button 0 exists here; Unity also reports the right and middle buttons (1 and 2).
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;
        public static Vector3 mousePosition { get; internal set; }
        public static int touchCount => currentTouches.Length;
        public static Touch[] touches => (Touch[])currentTouches.Clone();

        internal static void Clear()
        {
            keysHeld.Clear();
            keysDown.Clear();
            currentTouches = new Touch[0];
            mouseDown = mouseHeld = mouseUp = false;
        }
    }
}
