// Stand-in for Unity's UnityEngine.Playables.Playable (engine not available here).
namespace UnityEngine.Playables
{
    public struct Playable
    {
        internal object behaviour;
    }
}
