using System;

namespace Default.Utils
{
    /// <summary>
    /// Game clock for timers: read once from the device clock (UTC) at Init, then advanced by the
    /// engine's real-time clock, so changing the device clock during a session does not move timers.
    /// </summary>
    public static class SynchronizedTime
    {
        private static bool initialized;
        private static DateTime time;
        private static float lastRealtime;

        /// <summary>Safe to call more than once; only the first call reads the device clock.</summary>
        public static void Init()
        {
            if (initialized) return;
            time = DateTime.UtcNow;
            lastRealtime = UnityEngine.Time.realtimeSinceStartup;
            initialized = true;
        }

        public static DateTime Time
        {
            get
            {
                Init();
                float now = UnityEngine.Time.realtimeSinceStartup;
                // A restarted engine clock counts from zero again.
                float delta = now >= lastRealtime ? now - lastRealtime : now;
                lastRealtime = now;
                time = time.AddSeconds(delta);
                return time;
            }
        }
    }
}
