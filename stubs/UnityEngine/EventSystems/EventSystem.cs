// Stand-in for Unity's UnityEngine.EventSystems.EventSystem (engine not available here): no pointer is ever over the UI,
// since buttons are pressed by calling their handlers.
namespace UnityEngine.EventSystems
{
    public class EventSystem : UIBehaviour
    {
        public static EventSystem current { get; private set; }

        public GameObject currentSelectedGameObject => null;

        public bool IsPointerOverGameObject() => false;

        public bool IsPointerOverGameObject(int pointerId) => false;

        protected void OnEnable()
        {
            current = this;
        }

        protected void OnDisable()
        {
            if (current == this)
            {
                current = null;
            }
        }
    }
}
