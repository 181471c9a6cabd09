// Stand-in for Unity's UnityEngine.KeyCode (engine not available here).
namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
        C = 99,
    }
}
