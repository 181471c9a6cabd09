// Stand-in for Unity's UnityEngine.Serialization namespace: imported by the code, nothing in it is used.
namespace UnityEngine.Serialization
{
    internal class Empty
    {
    }
}
