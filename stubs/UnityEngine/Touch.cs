// Stand-in for Unity's UnityEngine.Touch (engine not available here).
namespace UnityEngine
{
    public struct Touch
    {
        public int fingerId { get; internal set; }
        public Vector2 position { get; internal set; }
        public TouchPhase phase { get; internal set; }
    }
}
