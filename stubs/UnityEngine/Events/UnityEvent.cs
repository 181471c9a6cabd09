// Stand-in for Unity's UnityEngine.Events.UnityEvent<T0> (engine not available here): the code only subclasses it.
namespace UnityEngine.Events
{
    public class UnityEvent<T0>
    {
    }
}
