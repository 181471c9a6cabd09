// Stand-in for Unity's UnityEngine.Texture (engine not available here).
namespace UnityEngine
{
    public abstract class Texture : Object
    {
        public abstract int width { get; }
        public abstract int height { get; }
    }
}
