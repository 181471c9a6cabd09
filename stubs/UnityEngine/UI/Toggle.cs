// Stand-in for Unity's UnityEngine.UI.Toggle (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : UIBehaviour
    {
        [SerializeField] private bool m_IsOn;

        public bool isOn { get => m_IsOn; set => m_IsOn = value; }
    }
}
