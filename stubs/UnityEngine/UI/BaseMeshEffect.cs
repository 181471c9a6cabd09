// Stand-in for Unity's UnityEngine.UI.BaseMeshEffect (engine not available here).
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class BaseMeshEffect : UIBehaviour
    {
        public abstract void ModifyMesh(VertexHelper vh);
    }
}
