// Stand-in for Unity's UnityEngine.Random: a seedable xorshift128 generator. Range(int, int)
// excludes max. Seeded from the clock at start, as Unity is; InitState(seed) makes the sequence repeatable.
using System;

namespace UnityEngine
{
    public static class Random
    {
        static uint s0, s1, s2, s3;

        static Random() { InitState(Environment.TickCount); }

        public static void InitState(int seed)
        {
            s0 = (uint)seed;
            s1 = s0 * 1812433253u + 1u;
            s2 = s1 * 1812433253u + 1u;
            s3 = s2 * 1812433253u + 1u;
        }

        static uint NextUInt()
        {
            uint t = s0 ^ (s0 << 11);
            s0 = s1; s1 = s2; s2 = s3;
            s3 = s3 ^ (s3 >> 19) ^ t ^ (t >> 8);
            return s3;
        }

        /// <summary>An int in [min, max); min when they are equal; in (max, min] when max is lower.</summary>
        public static int Range(int min, int max)
        {
            if (min == max) return min;
            if (min < max) return (int)(min + NextUInt() % (long)((long)max - min));
            return (int)(min - NextUInt() % (long)((long)min - max));
        }
    }
}
