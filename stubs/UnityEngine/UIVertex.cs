// Stand-in for Unity's UnityEngine.UIVertex (engine not available here).
namespace UnityEngine
{
    public struct UIVertex
    {
        public Vector3 position;
        public Color32 color;
        public Vector2 uv1;
    }
}
