// Stand-in for Unity's UnityEngine.WaitForSecondsRealtime (engine not available here).
namespace UnityEngine
{
    /// <summary>
    /// Keeps waiting until the real-time span passes, timed from its first check.
    /// </summary>
    public class WaitForSecondsRealtime : CustomYieldInstruction
    {
        private readonly float time;
        private float end = -1f;

        public WaitForSecondsRealtime(float time)
        {
            this.time = time;
        }

        public override bool keepWaiting
        {
            get
            {
                if (end < 0f)
                {
                    end = Time.realtimeSinceStartup + time;
                }
                bool wait = Time.realtimeSinceStartup < end;
                if (!wait)
                {
                    end = -1f;
                }
                return wait;
            }
        }
    }
}
