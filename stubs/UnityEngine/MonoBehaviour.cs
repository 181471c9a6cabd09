// Stand-in for Unity's UnityEngine.MonoBehaviour (engine not available here).
using System.Collections;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public Coroutine StartCoroutine(IEnumerator routine) => PlayerLoop.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => PlayerLoop.StopCoroutines(this, routine, null);
        public void StopCoroutine(IEnumerator routine) => PlayerLoop.StopCoroutines(this, null, routine);
        public void StopAllCoroutines() => PlayerLoop.StopCoroutines(this, null, null);
    }
}
