// Stand-in for Unity's player loop: lifecycle messages, coroutines, destruction, scene swaps (engine not available here).
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    internal static class PlayerLoop
    {
        /// <summary>
        /// Every frame lasts exactly this long. Time.realtimeSinceStartup also advances by it
        /// instead of by wall-clock time, unlike Unity, where frame lengths vary.
        /// </summary>
        internal const float FrameTime = 1f / 60f;
        internal static readonly List<GameObject> roots = new List<GameObject>();
        internal static readonly List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<Object> toDestroy = new List<Object>();
        internal static List<Component> building;
        internal static bool appSwitch;
        private static readonly Dictionary<string, Dictionary<Type, MethodInfo>> methods = new Dictionary<string, Dictionary<Type, MethodInfo>>();

        internal static void AddRoot(GameObject go)
        {
            if (!go.isAsset && !roots.Contains(go))
            {
                roots.Add(go);
            }
        }

        internal static void RemoveRoot(GameObject go) => roots.Remove(go);

        internal static GameObject NewAsset(string name)
        {
            var go = new GameObject(name) { isAsset = true, placeholder = true };
            RemoveRoot(go);
            return go;
        }

        internal static void ComponentAdded(Component c)
        {
            if (c is MonoBehaviour mono)
            {
                behaviours.Add(mono);
            }
            Ready(new List<Component> { c });
        }

        internal static void Ready(List<Component> added)
        {
            if (building != null)
            {
                building.AddRange(added);
                return;
            }
            foreach (Component c in added)
            {
                Placeholders.Fill(c, c.transform, c.owner.placeholderDepth);
            }
            foreach (Component c in added)
            {
                if (c is MonoBehaviour mono && !c.destroyed && c.owner.activeInHierarchy)
                {
                    Wake(mono);
                }
            }
        }

        internal static void Build(Action build)
        {
            List<Component> outer = building;
            building = new List<Component>();
            try
            {
                build();
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                List<Component> added = building;
                building = outer;
                Ready(added);
            }
        }

        private static void Wake(MonoBehaviour mono)
        {
            if (!mono.awoken)
            {
                mono.awoken = true;
                Send(mono, "Awake");
            }
            if (mono.isEnabled && !mono.destroyed && mono.owner.activeInHierarchy)
            {
                Send(mono, "OnEnable");
            }
        }

        internal static void SetEnabled(MonoBehaviour mono, bool value)
        {
            if (building != null)
            {
                return;
            }
            if (value)
            {
                Wake(mono);
            }
            else if (mono.awoken)
            {
                Send(mono, "OnDisable");
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (building != null)
            {
                return;
            }
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour mono && !c.destroyed)
                {
                    if (active)
                    {
                        Wake(mono);
                    }
                    else
                    {
                        if (mono.awoken && mono.isEnabled)
                        {
                            Send(mono, "OnDisable");
                        }
                        StopCoroutines(mono);
                    }
                }
            }
            foreach (Transform child in go.transform.children.ToArray())
            {
                if (child.owner.selfActive)
                {
                    ActivationChanged(child.owner, active);
                }
            }
        }

        private static MethodInfo Find(Type type, string message, int argCount)
        {
            if (!methods.TryGetValue(message + argCount, out Dictionary<Type, MethodInfo> table))
            {
                methods[message + argCount] = table = new Dictionary<Type, MethodInfo>();
            }
            if (!table.TryGetValue(type, out MethodInfo method))
            {
                for (Type t = type; method == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                {
                    method = t.GetMethods(BindingFlags.DeclaredOnly | BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                        .FirstOrDefault(m => m.Name == message && m.GetParameters().Length == argCount);
                }
                table[type] = method;
            }
            return method;
        }

        internal static object Send(Object target, string message, params object[] args) => Invoke(Find(target.GetType(), message, args.Length), target, args);

        private static object Invoke(MethodInfo method, Object target, object[] args)
        {
            try
            {
                return method?.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
                return null;
            }
        }

        internal static void SendAll(string message, params object[] args)
        {
            foreach (MonoBehaviour mono in behaviours.ToArray())
            {
                if (!mono.destroyed && mono.awoken && mono.owner.activeInHierarchy)
                {
                    Send(mono, message, args);
                }
            }
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            if (owner.destroyed || !owner.owner.activeInHierarchy)
            {
                Debug.LogError("Coroutine couldn't be started because the game object '" + owner.name + "' is inactive!");
                return null;
            }
            var co = new Coroutine(owner, routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.owner == (object)owner)
                {
                    Finish(c);
                }
            }
        }

        private static void Finish(Coroutine co)
        {
            co.done = true;
            co.stack.Clear();
            coroutines.Remove(co);
        }

        private static void Advance(Coroutine co)
        {
            co.steppedFrame = Time.frameCount;
            while (co.stack.Count > 0)
            {
                IEnumerator top = co.stack.Peek();
                bool more;
                try
                {
                    more = top.MoveNext();
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    Finish(co);
                    return;
                }
                if (co.done)
                {
                    return;
                }
                if (!more)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waitFor = top.Current;
                if (co.waitFor is WaitForSeconds wait)
                {
                    co.resumeAt = Time.time + wait.seconds;
                }
                return;
            }
            Finish(co);
        }

        /// <summary>
        /// A WaitForFixedUpdate falls through to the last case and resumes after the next Update.
        /// Unity resumes it after FixedUpdate, which this loop never runs.
        /// </summary>
        private static bool CanResume(Coroutine co) => co.waitFor switch
        {
            WaitForSeconds _ => Time.time >= co.resumeAt,
            WaitForEndOfFrame _ => false,
            Coroutine other => other.done,
            AsyncOperation op => op.isDone,
            _ => true,
        };

        /// <summary>
        /// No FixedUpdate, physics or rendering step runs here. Each call is one frame of Start,
        /// Update, coroutines, LateUpdate, end-of-frame coroutines and then queued destroys.
        /// </summary>
        internal static void Frame()
        {
            HttpTracker.WaitIdle();
            SceneManagement.SceneManager.LoadPending();
            if (appSwitch)
            {
                appSwitch = false;
                SendAll("OnApplicationFocus", false);
                SendAll("OnApplicationPause", true);
                SendAll("OnApplicationPause", false);
                SendAll("OnApplicationFocus", true);
            }
            Time.frameCount++;
            Time.unscaledDeltaTime = FrameTime;
            Time.deltaTime = FrameTime * Time.timeScale;
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += FrameTime;
            foreach (MonoBehaviour mono in behaviours.ToArray())
            {
                if (!mono.started && mono.awoken && Runs(mono))
                {
                    mono.started = true;
                    if (Send(mono, "Start") is IEnumerator routine)
                    {
                        StartCoroutine(mono, routine);
                    }
                }
            }
            Each("Update");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.steppedFrame < Time.frameCount && CanResume(co))
                {
                    Advance(co);
                }
            }
            Each("LateUpdate");
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!co.done && co.waitFor is WaitForEndOfFrame)
                {
                    Advance(co);
                }
            }
            foreach (Object obj in toDestroy.ToArray())
            {
                Destroy(obj, true);
            }
            toDestroy.Clear();
        }

        private static bool Runs(MonoBehaviour mono) => !mono.destroyed && mono.isEnabled && mono.owner.activeInHierarchy;

        private static void Each(string message)
        {
            foreach (MonoBehaviour mono in behaviours.ToArray())
            {
                MethodInfo method = Find(mono.GetType(), message, 0);
                if (method != null && mono.started && Runs(mono))
                {
                    Invoke(method, mono, null);
                }
            }
        }

        internal static void Destroy(Object obj, bool now)
        {
            if (obj == null)
            {
                return;
            }
            if (!now)
            {
                // Queued objects go at the very end of Frame, after end-of-frame coroutines. Unity
                // destroys them after the Update loop and before rendering, so they are gone
                // before those coroutines resume.
                if (!toDestroy.Contains(obj))
                {
                    toDestroy.Add(obj);
                }
                return;
            }
            if (obj is GameObject go)
            {
                if (go.activeInHierarchy)
                {
                    ActivationChanged(go, false);
                }
                DestroyTree(go);
                if (go.transform.parentTransform != null)
                {
                    go.transform.parentTransform.children.Remove(go.transform);
                }
                RemoveRoot(go);
            }
            else if (obj is Transform t)
            {
                // Destroying a Transform takes down its whole GameObject here. Unity refuses and
                // logs an error asking for the GameObject to be destroyed instead.
                Destroy(t.owner, true);
            }
            else if (obj is Component c)
            {
                if (c is MonoBehaviour mono && mono.awoken && mono.isEnabled && c.owner.activeInHierarchy)
                {
                    Send(mono, "OnDisable");
                }
                DestroyComponent(c);
                c.owner.components.Remove(c);
            }
            else
            {
                // Any other Object, such as a ScriptableObject, is only flagged here; Unity also
                // sends it OnDisable and OnDestroy.
                obj.destroyed = true;
            }
        }

        private static void DestroyTree(GameObject go)
        {
            foreach (Component c in go.components.ToArray())
            {
                DestroyComponent(c);
            }
            go.destroyed = true;
            foreach (Transform child in go.transform.children.ToArray())
            {
                DestroyTree(child.owner);
            }
        }

        private static void DestroyComponent(Component c)
        {
            if (c is MonoBehaviour mono)
            {
                StopCoroutines(mono);
                if (mono.awoken && !mono.destroyed)
                {
                    Send(mono, "OnDestroy");
                }
                behaviours.Remove(mono);
            }
            c.destroyed = true;
        }

        internal static void Reset()
        {
            foreach (GameObject go in roots.ToArray())
            {
                Destroy(go, true);
            }
            roots.Clear();
            behaviours.Clear();
            coroutines.Clear();
            toDestroy.Clear();
            building = null;
            appSwitch = false;
            Time.timeScale = 1f;
            Time.time = Time.realtimeSinceStartup = Time.deltaTime = Time.unscaledDeltaTime = 0f;
            Time.frameCount = 0;
        }
    }
}
