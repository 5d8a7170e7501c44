// Stand-in for Unity's Random: one shared pseudo-random sequence, seedable.
namespace UnityEngine
{
    public static class Random
    {
        private static System.Random _random = new System.Random();

        // Restarts the sequence from a seed, so the same draws follow.
        public static void InitState(int seed) { _random = new System.Random(seed); }

        // 0..1.
        public static float value { get { return (float)_random.NextDouble(); } }

        // min..max.
        public static float Range(float minInclusive, float maxInclusive)
        {
            return minInclusive + (maxInclusive - minInclusive) * (float)_random.NextDouble();
        }
    }
}
