// Stand-in for the Unity engine's UnityEngine.SceneManagement. There are no scene files: the
// host program registers a builder per scene name, and loading a scene destroys the roots of
// the active scene (all but DontDestroyOnLoad ones) and runs that builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; }
        public int buildIndex { get; }
        internal Scene(string name, int buildIndex) { this.name = name; this.buildIndex = buildIndex; }
    }

    public static class SceneManager
    {
        internal static readonly Scene dontDestroyScene = new Scene("DontDestroyOnLoad", -1);
        static readonly List<KeyValuePair<string, Action>> builders = new List<KeyValuePair<string, Action>>();
        static Scene active = new Scene("", -1);
        static AsyncOperation pending;
        static string pendingName;

        // Called by the host program for each scene of the build, in build order.
        public static void AddScene(string name, Action build) { builders.Add(new KeyValuePair<string, Action>(name, build)); }

        public static Scene GetActiveScene() { return active; }

        public static void LoadScene(string sceneName)
        {
            int index = builders.FindIndex(b => b.Key == sceneName);
            if (index < 0) throw new ArgumentException("Scene '" + sceneName + "' is not in the build");
            Runtime.DestroyScene(active);
            active = new Scene(sceneName, index);
            builders[index].Value();
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            if (builders.FindIndex(b => b.Key == sceneName) < 0) throw new ArgumentException("Scene '" + sceneName + "' is not in the build");
            pending = new AsyncOperation();
            pendingName = sceneName;
            return pending;
        }

        // Once a frame: the pending load advances to 0.9, then waits for allowSceneActivation.
        internal static void Step()
        {
            if (pending == null) return;
            if (pending.progress < 0.9f) { pending.progress = Math.Min(0.9f, pending.progress + 0.3f); return; }
            if (!pending.allowSceneActivation) return;
            AsyncOperation operation = pending;
            pending = null;
            LoadScene(pendingName);
            operation.Complete();
        }
    }
}
