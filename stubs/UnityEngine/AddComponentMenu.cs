// Stand-in for Unity's UnityEngine.AddComponentMenu (engine not available here): an editor menu entry.
using System;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName, int order)
        {
        }
    }
}
