// Stand-in for Unity's UnityEngine.AsyncOperation (engine not available here).
namespace UnityEngine
{
    public class AsyncOperation : YieldInstruction
    {
        public bool isDone { get; internal set; }
    }
}
