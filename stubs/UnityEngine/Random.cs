// Stand-in for Unity's UnityEngine.Random (engine not available here).
namespace UnityEngine
{
    public static class Random
    {
        private static readonly System.Random rng = new System.Random();

        // max is exclusive; if max < min the result lies in (max, min], as in Unity.
        public static int Range(int min, int max) => min < max ? rng.Next(min, max) : min - (min > max ? rng.Next(min - max) : 0);

        // Both ends inclusive.
        public static float Range(float min, float max) => min + (max - min) * (rng.Next(0x1000001) / 16777216f);
    }
}
