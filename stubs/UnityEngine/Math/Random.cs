// Stands in for UnityEngine.Random: seeded from env UNITY_SEED when set, else from the clock.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static System.Random rng = NewFromEnv();

        static System.Random NewFromEnv()
        {
            string s = Environment.GetEnvironmentVariable("UNITY_SEED");
            return int.TryParse(s, out int seed) ? new System.Random(seed) : new System.Random();
        }

        /// <summary>Reseeds from UNITY_SEED again (called by the engine reset).</summary>
        internal static void Reset() => rng = NewFromEnv();

        /// <summary>Uniform in [0,1], both ends included.</summary>
        public static float value => rng.Next(0, (1 << 24) + 1) / (float)(1 << 24);

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        /// <summary>Integer in [min,max); min when the range is empty.</summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            if (minInclusive < maxExclusive) return rng.Next(minInclusive, maxExclusive);
            if (minInclusive > maxExclusive) return rng.Next(maxExclusive + 1, minInclusive + 1);
            return minInclusive;
        }
    }
}
