// Stand-in for Unity's UnityEngine.MeshRenderer (engine not available here).
namespace UnityEngine
{
    public class MeshRenderer : Renderer
    {
    }
}
