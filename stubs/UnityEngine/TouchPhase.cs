// Stand-in for Unity's UnityEngine.TouchPhase (engine not available here).
namespace UnityEngine
{
    public enum TouchPhase
    {
        Began = 0,
        Moved = 1,
        Ended = 3,
    }
}
