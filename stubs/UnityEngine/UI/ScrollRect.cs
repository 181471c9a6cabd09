// Stand-in for Unity's UnityEngine.UI.ScrollRect (engine not available here): list items are parented to content;
// nothing scrolls.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class ScrollRect : UIBehaviour
    {
        [SerializeField] private RectTransform m_Content;
        private Vector2 m_NormalizedPosition;

        public RectTransform content { get => m_Content; set => m_Content = value; }

        public Vector2 normalizedPosition { get => m_NormalizedPosition; set => m_NormalizedPosition = value; }

        public void StopMovement()
        {
        }
    }
}
