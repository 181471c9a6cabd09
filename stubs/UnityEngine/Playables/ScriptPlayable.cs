// Stand-in for Unity's UnityEngine.Playables.ScriptPlayable<T> (engine not available here): holds a copy of the template.
namespace UnityEngine.Playables
{
    public struct ScriptPlayable<T> where T : PlayableBehaviour, new()
    {
        private T behaviour;

        /// <summary>
        /// Ignores graph and inputCount; Unity builds the playable inside graph with inputCount
        /// inputs.
        /// </summary>
        public static ScriptPlayable<T> Create(PlayableGraph graph, T template, int inputCount = 0)
        {
            return new ScriptPlayable<T> { behaviour = template == null ? new T() : (T)template.Clone() };
        }

        public T GetBehaviour() => behaviour;

        public static implicit operator Playable(ScriptPlayable<T> playable) => new Playable { behaviour = playable.behaviour };

        public static explicit operator ScriptPlayable<T>(Playable playable) => new ScriptPlayable<T> { behaviour = (T)playable.behaviour };
    }
}
