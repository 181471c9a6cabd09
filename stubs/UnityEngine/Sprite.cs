// Stand-in for Unity's UnityEngine.Sprite (engine not available here): art is not here, so sprites are blank.
namespace UnityEngine
{
    public class Sprite : Object
    {
        public Rect rect { get; }
    }
}
