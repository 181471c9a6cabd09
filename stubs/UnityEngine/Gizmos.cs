// Stand-in for Unity's UnityEngine.Gizmos (engine not available here): editor drawing, nothing to draw on.
namespace UnityEngine
{
    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;

        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }
}
