// Stand-in for the engine's random numbers (UnityEngine.Random), seeded per run.
namespace UnityEngine
{
    public static partial class Random
    {
        private static readonly System.Random rng = new System.Random();
        public static float value => (float)rng.NextDouble();
    }
}
