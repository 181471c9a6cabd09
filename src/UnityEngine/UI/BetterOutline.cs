/*
 * Outlines a Text by rebuilding its mesh with eight offset copies in effectColor, along the four
 * diagonals and the four axes, all drawn beneath the original glyphs.
 */
using System;
using System.Collections.Generic;
using UnityEngine.Serialization;

namespace UnityEngine.UI
{
	[AddComponentMenu("UI/ToJ Effects/Better Outline", 0),RequireComponent(typeof(Text))]
	public class BetterOutline : Shadow
	{
		private List<UIVertex> m_Verts = new List<UIVertex>();
        
		protected BetterOutline()
		{
		}

		public override void ModifyMesh(VertexHelper vh)
		{
			if (!this.IsActive())
			{
				return;
			}
			
			vh.GetUIVertexStream(m_Verts);
                
			// start is the original vertex count; each call recolours and offsets the block added
			// by the previous call and appends a fresh copy, so the unshifted original ends up
			// last and draws on top.
			int start = m_Verts.Count;
			int end = 0;
			int end2 = 0;
			for (int j = -1; j <= 1; j++)
			{
				for (int i = -1; i <= 1; i++)
				{
					if((i != 0) && ( j != 0 ))
					{
						end = end2;
						end2 = m_Verts.Count;
						// 0.707 approximates 1/√2, so the diagonal offsets sit as far out as the
						// axis ones.
						ApplyShadowZeroAlloc(m_Verts, effectColor, end, m_Verts.Count, j * effectDistance.x * 0.707f, i * effectDistance.y * 0.707f);
					}
				}
			}
			end = end2;
			end2 = m_Verts.Count;
			ApplyShadowZeroAlloc(m_Verts, effectColor, end, m_Verts.Count, -effectDistance.x, 0f);

			end = end2;
			end2 = m_Verts.Count;
			ApplyShadowZeroAlloc(m_Verts, effectColor, end, m_Verts.Count, effectDistance.x, 0f);

			end = end2;
			end2 = m_Verts.Count;
			ApplyShadowZeroAlloc(m_Verts, effectColor, end, m_Verts.Count, 0f, -effectDistance.y);

			end = end2;
			end2 = m_Verts.Count;
			ApplyShadowZeroAlloc(m_Verts, effectColor, end, m_Verts.Count, 0f, effectDistance.y);
		
			if (GetComponent<Text>().material.shader == Shader.Find("Text Effects/Fancy Text"))
			{
				// Only the eight shadow blocks, which hold Count minus start vertices, have their
				// uv1 zeroed.
				for (var j = 0; j < m_Verts.Count - start; ++j)
				{
					var temp = m_Verts[j];
					temp.uv1 = new Vector2(0,0);
					m_Verts[j] = temp;
				}
			}
                
			vh.Clear();
			vh.AddUIVertexTriangleStream(m_Verts);

		}
	}
}
