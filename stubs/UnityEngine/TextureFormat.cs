// Stand-in for Unity's UnityEngine.TextureFormat (engine not available here).
namespace UnityEngine
{
    public enum TextureFormat
    {
        ARGB32 = 5
    }
}
