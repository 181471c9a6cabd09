// Stand-in for Unity's UnityEngine.CameraClearFlags (engine not available here).
namespace UnityEngine
{
    public enum CameraClearFlags
    {
        Skybox = 1,
        SolidColor = 2
    }
}
