// Stand-in for Unity's UnityEngine.UI.VertexHelper (engine not available here): a vertex list with triangle indices.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    public class VertexHelper
    {
        private readonly List<UIVertex> vertices = new List<UIVertex>();
        private readonly List<int> indices = new List<int>();

        public void Clear()
        {
            vertices.Clear();
            indices.Clear();
        }

        public void GetUIVertexStream(List<UIVertex> stream)
        {
            stream.Clear();
            foreach (int i in indices)
            {
                stream.Add(vertices[i]);
            }
        }

        // As in Unity, the stream (three vertices a triangle) replaces the mesh.
        public void AddUIVertexTriangleStream(List<UIVertex> verts)
        {
            Clear();
            vertices.AddRange(verts);
            for (int i = 0; i < verts.Count; i++)
            {
                indices.Add(i);
            }
        }
    }
}
