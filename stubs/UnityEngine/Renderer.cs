// Stand-in for Unity's UnityEngine.Renderer (engine not available here): draws nothing, keeps its settings.
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private int m_SortingOrder;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public int sortingOrder { get => m_SortingOrder; set => m_SortingOrder = value; }
    }
}
