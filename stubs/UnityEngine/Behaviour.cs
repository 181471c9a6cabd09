// Stand-in for Unity's UnityEngine.Behaviour (engine not available here).
namespace UnityEngine
{
    public class Behaviour : Component
    {
        internal bool isEnabled = true;

        public bool enabled
        {
            get => isEnabled;
            set
            {
                if (value == isEnabled)
                {
                    return;
                }
                isEnabled = value;
                if (this is MonoBehaviour mono && owner != null && owner.activeInHierarchy)
                {
                    PlayerLoop.SetEnabled(mono, value);
                }
            }
        }

        public bool isActiveAndEnabled => isEnabled && owner != null && owner.activeInHierarchy;
    }
}
