// Stand-in for Unity's UnityEngine.UI.Image (engine not available here).
using System;

namespace UnityEngine.UI
{
    /// <summary>
    /// Only stored here; Unity's Image also marks the graphic dirty when a different sprite is set.
    /// </summary>
    public class Image : MaskableGraphic
    {
        private Sprite m_Sprite;
        [SerializeField] private float m_FillAmount = 1f;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }

        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Math.Clamp(value, 0f, 1f); }
    }
}
