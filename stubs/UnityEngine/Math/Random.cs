// Stand-in for UnityEngine.Random (Unity 4 API): seedable xorshift128 generator; Range(int, int) excludes max, Range(float, float) includes it.
using System;

namespace UnityEngine
{
    public sealed class Random
    {
        static int s_seed;
        static uint s_x, s_y, s_z, s_w;

        static Random() { seed = Environment.TickCount; }

        public static int seed
        {
            get { return s_seed; }
            set
            {
                s_seed = value;
                s_x = (uint)value;
                s_y = s_x * 1812433253u + 1u;
                s_z = s_y * 1812433253u + 1u;
                s_w = s_z * 1812433253u + 1u;
            }
        }

        static uint Next()
        {
            uint t = s_x ^ (s_x << 11);
            s_x = s_y; s_y = s_z; s_z = s_w;
            s_w = s_w ^ (s_w >> 19) ^ t ^ (t >> 8);
            return s_w;
        }

        // 0..1 inclusive.
        public static float value { get { return (Next() & 0x7FFFFFu) / 8388607f; } }

        public static float Range(float min, float max) { float t = value; return min * (1f - t) + max * t; }

        public static int Range(int min, int max)
        {
            if (min < max) return min + (int)(Next() % (uint)(max - min));
            if (min > max) return min - (int)(Next() % (uint)(min - max));
            return min;
        }

    }
}
