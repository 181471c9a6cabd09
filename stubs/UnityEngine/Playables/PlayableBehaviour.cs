// Stand-in for Unity's UnityEngine.Playables.PlayableBehaviour (engine not available here).
using System;

namespace UnityEngine.Playables
{
    public abstract class PlayableBehaviour : ICloneable
    {
        public virtual object Clone() => MemberwiseClone();
    }
}
