// Stand-in for Unity's UnityEngine.UI.Shadow (engine not available here).
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Unlike Unity, whose effectDistance setter clamps each component to ±600 and marks the
    /// vertices dirty, this one stores the value as given.
    /// </summary>
    public class Shadow : BaseMeshEffect
    {
        [SerializeField] private Color m_EffectColor = new Color(0f, 0f, 0f, 0.5f);
        [SerializeField] private Vector2 m_EffectDistance = new Vector2(1f, -1f);
        [SerializeField] private bool m_UseGraphicAlpha = true;

        public Color effectColor { get => m_EffectColor; set => m_EffectColor = value; }
        public Vector2 effectDistance { get => m_EffectDistance; set => m_EffectDistance = value; }

        // Appends a copy of verts[start..end) and moves the originals by (x, y) in the given colour.
        protected void ApplyShadowZeroAlloc(List<UIVertex> verts, Color32 color, int start, int end, float x, float y)
        {
            for (int i = start; i < end; i++)
            {
                UIVertex vt = verts[i];
                verts.Add(vt);
                vt.position = new Vector3(vt.position.x + x, vt.position.y + y, vt.position.z);
                Color32 c = color;
                if (m_UseGraphicAlpha)
                {
                    c.a = (byte)(c.a * verts[i].color.a / 255);
                }
                vt.color = c;
                verts[i] = vt;
            }
        }

        public override void ModifyMesh(VertexHelper vh)
        {
            if (!IsActive())
            {
                return;
            }
            var verts = new List<UIVertex>();
            vh.GetUIVertexStream(verts);
            ApplyShadowZeroAlloc(verts, effectColor, 0, verts.Count, effectDistance.x, effectDistance.y);
            vh.Clear();
            vh.AddUIVertexTriangleStream(verts);
        }
    }
}
