// Stand-in for Unity's UnityEngine.Timeline.ClipCaps (engine not available here).
namespace UnityEngine.Timeline
{
    public enum ClipCaps
    {
        None = 0
    }
}
