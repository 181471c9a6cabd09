// Stand-in for Unity's UnityEngine.Playables.PlayableGraph (engine not available here).
namespace UnityEngine.Playables
{
    public struct PlayableGraph
    {
    }
}
