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

        public static void InitState(int seed) => rng = new System.Random(seed);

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

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2 * MathF.PI), r = MathF.Sqrt(1 - z * z);
                return new Vector3(r * MathF.Cos(a), r * MathF.Sin(a), z);
            }
        }

        public static Vector3 insideUnitSphere => onUnitSphere * MathF.Cbrt(value);

        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2 * MathF.PI), r = MathF.Sqrt(value);
                return new Vector2(r * MathF.Cos(a), r * MathF.Sin(a));
            }
        }

        public static Quaternion rotation => Quaternion.Euler(Range(0f, 360f), Range(0f, 360f), Range(0f, 360f));
    }
}
