// Stand-in for Unity's UnityEngine.UI.Graphic (engine not available here): nothing is drawn, values are kept.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class Graphic : UIBehaviour
    {
        private static Material defaultMaterial;

        [SerializeField] private Color m_Color = Color.white;
        private Material m_Material;

        public Color color { get => m_Color; set => m_Color = value; }

        public Material material
        {
            get => m_Material ?? (defaultMaterial ??= new Material { name = "Default UI Material", shader = Shader.Find("UI/Default") });
            set => m_Material = value;
        }

        public virtual void SetNativeSize()
        {
        }
    }
}
