// Stand-in for Unity's UnityEngine.UI.Graphic (engine not available here): nothing is drawn, values are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;

        [SerializeField] private Color m_Color = Color.white;

        public Color color { get => m_Color; set => m_Color = value; }

        public virtual Material material => defaultMaterial ??= new Material { name = "Default UI Material", shader = Shader.Find("UI/Default") };

        public virtual void SetNativeSize()
        {
        }
    }
}
