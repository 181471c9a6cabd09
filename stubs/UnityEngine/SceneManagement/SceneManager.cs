// Stand-in for Unity's UnityEngine.SceneManagement.SceneManager (engine not available here).
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public class SceneManager
    {
        private static readonly Dictionary<int, Action> scenes = new Dictionary<int, Action>();
        private static int pending = -1;
        private static AsyncOperation pendingOperation;

        /// <summary>
        /// Unity's SceneManager has no such method; here a build index becomes loadable only once a
        /// callback that builds its objects is registered for it.
        /// </summary>
        public static void Register(int sceneBuildIndex, Action build) => scenes[sceneBuildIndex] = build;

        public static void LoadScene(int sceneBuildIndex) => LoadSceneAsync(sceneBuildIndex);

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            if (!scenes.ContainsKey(sceneBuildIndex))
            {
                Debug.LogError("Scene with build index " + sceneBuildIndex + " is not registered");
                return null;
            }
            pending = sceneBuildIndex;
            return pendingOperation = new AsyncOperation();
        }

        internal static void LoadPending()
        {
            if (pending < 0)
            {
                return;
            }
            int index = pending;
            AsyncOperation operation = pendingOperation;
            pending = -1;
            foreach (GameObject root in PlayerLoop.roots.ToArray())
            {
                if (!root.keepOnLoad)
                {
                    PlayerLoop.Destroy(root, true);
                }
            }
            PlayerLoop.Build(scenes[index]);
            operation.isDone = true;
        }

        internal static void Reset() => pending = -1;
    }
}
