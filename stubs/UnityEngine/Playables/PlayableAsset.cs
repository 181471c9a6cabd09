// Stand-in for Unity's UnityEngine.Playables.PlayableAsset (engine not available here).
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public abstract Playable CreatePlayable(PlayableGraph graph, GameObject owner);
    }
}
