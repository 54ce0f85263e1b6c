// Stand-in for UnityEngine.SceneManagement: scenes are JSON files in <app>/Scenes, loaded at the end of a frame.
using System;
using System.IO;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string active = "", next, asyncName;
        static AsyncOperation op;
        static int opFrames;

        static string File(string name) => Path.Combine(AppContext.BaseDirectory, "Scenes", name + ".json");
        static bool Exists(string name)
        {
            if (System.IO.File.Exists(File(name))) return true;
            Debug.LogError("Scene '" + name + "' couldn't be loaded: no " + File(name));
            return false;
        }

        public static Scene GetActiveScene() => new Scene { name = active };

        public static void LoadScene(string sceneName) { if (Exists(sceneName)) next = sceneName; }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            var o = new AsyncOperation();
            // A missing scene gives an operation already done here; Unity's LoadSceneAsync gives
            // null.
            if (!Exists(sceneName)) { o.done = true; return o; }
            op = o; asyncName = sceneName; opFrames = 0;
            return o;
        }

        internal static void Reset() { active = ""; next = asyncName = null; op = null; }

        internal static void EndOfFrame()
        {
            if (op != null)
            {
                opFrames++;
                op.prog = Math.Min(0.9f, opFrames * 0.3f);
                if (opFrames > 3) { var o = op; op = null; LoadNow(asyncName); o.prog = 1; o.done = true; }
            }
            if (next != null) { var n = next; next = null; LoadNow(n); }
        }

        /// <summary>Unloads the scene (OnDestroy on all but DontDestroyOnLoad) and loads the named one.</summary>
        internal static void LoadNow(string name)
        {
            Engine.Unload();
            active = name;
            Loader.LoadScene(File(name));
        }
    }
}
