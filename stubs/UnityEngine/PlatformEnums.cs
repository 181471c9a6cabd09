// Stand-in for Unity's UnityEngine.SystemLanguage, RuntimePlatform and NetworkReachability (engine not available here).
namespace UnityEngine
{
    public enum SystemLanguage
    {
        English = 10,
        Korean = 23,
    }

    public enum RuntimePlatform
    {
        OSXPlayer = 1,
        IPhonePlayer = 8,
        Android = 11,
    }

    public enum NetworkReachability
    {
        NotReachable = 0,
        ReachableViaLocalAreaNetwork = 2,
    }
}
