// Stand-in for Unity's UnityEngine.Timeline.ITimelineClipAsset (engine not available here).
namespace UnityEngine.Timeline
{
    public interface ITimelineClipAsset
    {
        ClipCaps clipCaps { get; }
    }
}
