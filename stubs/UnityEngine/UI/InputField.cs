// Stand-in for Unity's UnityEngine.UI.InputField (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class InputField : UIBehaviour
    {
        [SerializeField] private string m_Text = "";

        public string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
