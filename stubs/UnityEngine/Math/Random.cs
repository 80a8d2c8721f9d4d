// Stand-in for UnityEngine.Random: seeded pseudo-random numbers (float Range inclusive, int Range max exclusive).
using System;

namespace UnityEngine
{
    public static class Random
    {
        private static System.Random s_Random = new System.Random();

        public static float value => (float)s_Random.NextDouble();

        public static float Range(float minInclusive, float maxInclusive) => minInclusive + (maxInclusive - minInclusive) * value;

        public static int Range(int minInclusive, int maxExclusive) =>
            minInclusive < maxExclusive ? s_Random.Next(minInclusive, maxExclusive) : minInclusive > maxExclusive ? s_Random.Next(maxExclusive + 1, minInclusive + 1) : minInclusive;
    }
}
