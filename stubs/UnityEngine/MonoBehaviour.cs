// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this);
    }
}
