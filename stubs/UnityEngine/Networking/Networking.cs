// Stand-in for Unity's UnityEngine.Networking namespace: imported by the code, nothing in it is used.
namespace UnityEngine.Networking
{
    internal class Empty
    {
    }
}
