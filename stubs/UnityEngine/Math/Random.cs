// Stand-in for Unity's UnityEngine.Random: Unity's xorshift128 generator and its range rules.
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static uint s0, s1, s2, s3;
        private static int s_Seed;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s_Seed = seed;
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        [Obsolete("Deprecated. Use InitState() function instead.")]
        public static int seed { get => s_Seed; set => InitState(value); }

        private static uint Next()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            return s3 = s3 ^ (s3 >> 19) ^ (t ^ (t >> 8));
        }
        private static float NextFloat() => (Next() & 0x007FFFFFu) * (1f / 8388607f);

        public static float value => NextFloat();

        public static float Range(float min, float max)
        {
            float t = NextFloat();
            return min * t + (1f - t) * max;
        }

        public static int Range(int min, int max)
        {
            if (min < max) return (int)(min + Next() % (uint)(max - min));
            if (min > max) return (int)(min - Next() % (uint)(min - max));
            return min;
        }

        public static Vector3 onUnitSphere
        {
            get
            {
                float z = Range(-1f, 1f), a = Range(0f, 2f * Mathf.PI), r = Mathf.Sqrt(1f - z * z);
                return new Vector3(r * Mathf.Cos(a), r * Mathf.Sin(a), z);
            }
        }
        public static Vector3 insideUnitSphere => onUnitSphere * Mathf.Pow(NextFloat(), 1f / 3f);
        public static Vector2 insideUnitCircle
        {
            get
            {
                float a = Range(0f, 2f * Mathf.PI);
                return new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * Mathf.Sqrt(NextFloat());
            }
        }
        public static Quaternion rotation
        {
            get
            {
                Quaternion q = Quaternion.Normalize(new Quaternion(Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f), Range(-1f, 1f)));
                return q.w < 0f ? new Quaternion(-q.x, -q.y, -q.z, -q.w) : q;
            }
        }
    }
}
