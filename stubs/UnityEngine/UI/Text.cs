// Stand-in for Unity's UnityEngine.UI.Text (engine not available here): the text is what the screen shows.
namespace UnityEngine.UI
{
    public class Text : MaskableGraphic
    {
        [SerializeField] private string m_Text = "";

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }
}
