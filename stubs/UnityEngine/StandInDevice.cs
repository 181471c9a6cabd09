// Stand-in for the phone running the game: commands on standard input are its touch screen, `show` is its display.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine.UI;

namespace UnityEngine
{
    /// <summary>
    /// Reads text commands line by line until input ends or a quit is requested, and drives the
    /// shared player loop with them. A tap calls a public method found by reflection, either static
    /// or on an active component. A type sets the first active InputField. A key or drag fills
    /// Input for one frame or seven and then clears it. A wait runs the seconds rounded to whole
    /// frames, and show prints each enabled, non-empty Text under its hierarchy path. Quit sends
    /// focus, pause and quit messages, saves loaded prefs and destroys every root, while Reset
    /// clears the shared engine state between runs.
    /// </summary>
    public static class StandInDevice
    {
        public static int Run(TextReader input)
        {
            string line;
            while (!Application.quitRequested && (line = input.ReadLine()) != null)
            {
                Command(line);
            }
            Quit();
            return 0;
        }

        public static void Command(string line)
        {
            string[] parts = line.Trim().Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string rest = parts.Length > 1 ? parts[1].Trim() : "";
            switch (parts.Length == 0 ? "" : parts[0])
            {
                case "":
                    break;
                case "tap":
                    Tap(rest);
                    RunFrames(1);
                    break;
                case "type":
                    InputField field = Active<InputField>().FirstOrDefault();
                    if (field == null)
                    {
                        Console.Out.WriteLine("type: no active InputField");
                        break;
                    }
                    field.text = rest;
                    RunFrames(1);
                    break;
                case "key":
                    if (!Enum.TryParse(rest, true, out KeyCode key))
                    {
                        Console.Out.WriteLine("key: unknown key " + rest);
                        break;
                    }
                    Input.keysHeld.Add(key);
                    Input.keysDown.Add(key);
                    RunFrames(1);
                    Input.Clear();
                    break;
                case "drag":
                    float[] p = rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select(s => float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out float v) ? v : float.NaN).ToArray();
                    if (p.Length != 4 || p.Any(float.IsNaN))
                    {
                        Console.Out.WriteLine("drag: X1 Y1 X2 Y2");
                        break;
                    }
                    Drag(new Vector2(p[0], p[1]), new Vector2(p[2], p[3]));
                    break;
                case "wait":
                    if (!float.TryParse(rest, NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
                    {
                        Console.Out.WriteLine("wait: SECONDS");
                        break;
                    }
                    RunSeconds(seconds);
                    break;
                case "show":
                    Console.Out.Write(ScreenText());
                    break;
                case "quit":
                    Application.Quit();
                    break;
                default:
                    Console.Out.WriteLine("unknown command: " + line);
                    break;
            }
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Round(seconds / PlayerLoop.FrameTime));

        public static void RunFrames(int frames)
        {
            for (int i = 0; i < frames && !Application.quitRequested; i++)
            {
                PlayerLoop.Frame();
            }
        }

        public static string ScreenText()
        {
            var screen = new StringBuilder();
            foreach (Text text in Active<Text>())
            {
                if (text.isEnabled && text.text.Length > 0)
                {
                    string path = text.name;
                    for (Transform t = text.transform.parentTransform; t != null; t = t.parentTransform)
                    {
                        path = t.name + "/" + path;
                    }
                    screen.Append(path).Append(": ").Append(text.text.Replace("\n", "\\n")).Append('\n');
                }
            }
            return screen.ToString();
        }

        public static void Quit()
        {
            PlayerLoop.SendAll("OnApplicationFocus", false);
            PlayerLoop.SendAll("OnApplicationPause", true);
            PlayerLoop.SendAll("OnApplicationQuit");
            PlayerPrefs.SaveLoaded();
            foreach (GameObject root in PlayerLoop.roots.ToArray())
            {
                PlayerLoop.Destroy(root, true);
            }
        }

        public static void Reset()
        {
            PlayerLoop.Reset();
            SceneManagement.SceneManager.Reset();
            Resources.Reset();
            PlayerPrefs.Reset();
            Input.Clear();
            Application.quitRequested = false;
            Application.offline = false;
        }

        private static IEnumerable<T> Active<T>()
        {
            var found = new List<T>();
            void Walk(GameObject go)
            {
                if (!go.activeInHierarchy)
                {
                    return;
                }
                found.AddRange(go.components.OfType<T>());
                foreach (Transform child in go.transform.children.ToArray())
                {
                    Walk(child.owner);
                }
            }
            foreach (GameObject root in PlayerLoop.roots.ToArray())
            {
                Walk(root);
            }
            return found;
        }

        private static void Tap(string command)
        {
            string[] parts = command.Split(' ', 2, StringSplitOptions.RemoveEmptyEntries);
            string target = parts.Length > 0 ? parts[0] : "", arg = parts.Length > 1 ? parts[1] : null;
            int dot = target.LastIndexOf('.'), hash = target.IndexOf('#');
            if (dot < 0)
            {
                Console.Out.WriteLine("tap: TYPE.METHOD [ARG]");
                return;
            }
            string typeName = target.Substring(0, hash >= 0 ? hash : dot), methodName = target.Substring(dot + 1);
            int index = hash >= 0 && int.TryParse(target.Substring(hash + 1, dot - hash - 1), out int n) ? n : 0;
            Type type = AppDomain.CurrentDomain.GetAssemblies().OrderBy(a => a.GetName().Name != "Game").SelectMany(Types).FirstOrDefault(t => t.Name == typeName);
            if (type == null)
            {
                Console.Out.WriteLine("tap: no type " + typeName);
                return;
            }
            MethodInfo method = type.GetMethods(BindingFlags.Public | BindingFlags.Instance | BindingFlags.Static).FirstOrDefault(m => m.Name == methodName
                && m.GetParameters().Length == (arg == null ? 0 : 1) || m.Name == methodName && arg == null && m.GetParameters().Length == 1 && m.GetParameters()[0].IsOptional);
            if (method == null)
            {
                Console.Out.WriteLine("tap: " + typeName + " has no public method " + methodName + (arg == null ? "()" : "(ARG)"));
                return;
            }
            object instance = null;
            if (!method.IsStatic)
            {
                instance = Active<Component>().Where(type.IsInstanceOfType).Skip(index).FirstOrDefault();
                if (instance == null)
                {
                    Console.Out.WriteLine("tap: no active " + typeName + (hash >= 0 ? " #" + index : ""));
                    return;
                }
            }
            ParameterInfo[] ps = method.GetParameters();
            object[] args;
            try
            {
                args = ps.Length == 0 ? new object[0] : new[] { arg == null ? ps[0].DefaultValue
                    : ps[0].ParameterType.IsEnum ? Enum.Parse(ps[0].ParameterType, arg, true) : Convert.ChangeType(arg, ps[0].ParameterType, CultureInfo.InvariantCulture) };
            }
            catch (Exception)
            {
                Console.Out.WriteLine("tap: cannot pass " + arg + " as " + ps[0].ParameterType.Name);
                return;
            }
            try
            {
                method.Invoke(instance, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        private static IEnumerable<Type> Types(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                return e.Types.Where(t => t != null);
            }
        }

        private static void Drag(Vector2 from, Vector2 to)
        {
            const int steps = 6;
            for (int i = 0; i <= steps && !Application.quitRequested; i++)
            {
                Vector2 at = Vector2.Lerp(from, to, (float)i / steps);
                TouchPhase phase = i == 0 ? TouchPhase.Began : i == steps ? TouchPhase.Ended : TouchPhase.Moved;
                Input.currentTouches = new[] { new Touch { fingerId = 0, position = at, phase = phase } };
                Input.mousePosition = at;
                Input.mouseDown = i == 0;
                Input.mouseHeld = i < steps;
                Input.mouseUp = i == steps;
                PlayerLoop.Frame();
            }
            Input.Clear();
        }
    }
}
