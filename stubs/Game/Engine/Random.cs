// Stand-in for the engine's random numbers (UnityEngine.Random), seeded per run unless InitState is called.
namespace UnityEngine
{
    public static partial class Random
    {
        private static System.Random rng = new System.Random();
        public static void InitState(int seed) => rng = new System.Random(seed);
        public static float value => (float)rng.NextDouble();
        public static float Range(float min, float max) => min + (max - min) * value;
        // In [min, max), or min when max <= min.
        public static int Range(int min, int max) => max > min ? rng.Next(min, max) : min;
    }
}
