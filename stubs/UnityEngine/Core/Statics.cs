// Stand-in for Unity's static services: Time, Debug, PlayerPrefs, Input, Screen, Gizmos, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
    /// <summary>The loop's simulated clock, not the wall clock.</summary>
    public static class Time
    {
        internal static float t, ut, dt, udt, ft, scale = 1;
        internal static int frames;
        internal static bool inFixed;

        internal static void Reset() { t = ut = dt = udt = ft = 0; scale = 1; frames = 0; fixedDeltaTime = 0.02f; }

        public static float deltaTime => inFixed ? fixedDeltaTime : dt;
        public static float unscaledDeltaTime => udt;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        /// <summary>
        /// Negative values become 0 and there is no upper bound, whereas Unity keeps timeScale
        /// between 0 and 100.
        /// </summary>
        public static float timeScale { get => scale; set => scale = Math.Max(0, value); }
        public static float time => inFixed ? ft : t;
        public static float realtimeSinceStartup => ut;
    }

    /// <summary>
    /// Messages go to standard output with the level as a text prefix and no stack trace, unlike
    /// Unity's console log.
    /// </summary>
    public static class Debug
    {
        static string S(object m) => m?.ToString() ?? "Null";
        public static void Log(object message) => Console.Out.WriteLine(S(message));
        public static void LogWarning(object message) => Console.Out.WriteLine("Warning: " + S(message));
        public static void LogError(object message) => Console.Out.WriteLine("Error: " + S(message));
        public static void LogException(Exception exception) => Console.Out.WriteLine("Exception: " + exception);
    }

    /// <summary>Kept in a JSON file: env UNITY_PREFS, else PlayerPrefs.json in the working folder; saved on each change.</summary>
    public static class PlayerPrefs
    {
        class Data
        {
            public Dictionary<string, float> floats { get; set; } = new Dictionary<string, float>();
            public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
        }
        static Data d;
        static string file;

        internal static void Reload() { d = null; }

        static Data D
        {
            get
            {
                if (d != null) return d;
                var env = Environment.GetEnvironmentVariable("UNITY_PREFS");
                file = string.IsNullOrEmpty(env) ? "PlayerPrefs.json" : env;
                try { d = File.Exists(file) ? JsonSerializer.Deserialize<Data>(File.ReadAllText(file)) : null; }
                catch (Exception e) { Debug.LogWarning("PlayerPrefs file unreadable: " + e.Message); }
                return d ??= new Data();
            }
        }

        static void Set<T>(Dictionary<string, T> dict, string key, T value)
        {
            DeleteKey(key);
            dict[key] = value;
            Save();
        }

        /// <summary>
        /// Unlike Unity, there is no GetInt or SetInt.
        /// </summary>
        public static bool HasKey(string key) => D.floats.ContainsKey(key) || D.strings.ContainsKey(key);
        public static void DeleteKey(string key) { D.floats.Remove(key); D.strings.Remove(key); }
        public static void DeleteAll() { _ = D; d = new Data(); Save(); }
        public static void Save() => File.WriteAllText(file, JsonSerializer.Serialize(D));
        public static string GetString(string key) => GetString(key, "");
        public static string GetString(string key, string defaultValue) => D.strings.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetString(string key, string value) => Set(D.strings, key, value);
        public static float GetFloat(string key) => GetFloat(key, 0);
        public static float GetFloat(string key, float defaultValue) => D.floats.TryGetValue(key, out var v) ? v : defaultValue;
        public static void SetFloat(string key, float value) => Set(D.floats, key, value);
    }

    /// <summary>The runner sets which keys are down this frame, and whether a tap began.</summary>
    public static class Input
    {
        internal static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        internal static bool tap;
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool anyKeyDown => tap || down.Count > 0;
    }

    public static class Screen
    {
        /// <summary>
        /// A fixed 1920 by 1080, where Unity reports the actual window or display size.
        /// </summary>
        public static int width => 1920;
        public static int height => 1080;
    }

    public static class Gizmos
    {
        public static Color color { get; set; }
        /// <summary>
        /// Both calls draw nothing here; Unity draws them in the Scene view.
        /// </summary>
        public static void DrawSphere(Vector3 center, float radius) { }
        public static void DrawWireSphere(Vector3 center, float radius) { }
    }

    public static class Resources
    {
        /// <summary>src/Resources/&lt;path&gt;.json; for a component type, that component on the prefab root.</summary>
        public static T Load<T>(string path) where T : Object => Loader.Pick(Loader.Load(path), typeof(T)) as T;
    }
}
