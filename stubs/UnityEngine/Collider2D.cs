// Stand-in for Unity's UnityEngine.Collider2D (engine not available here): a unit box at the object's position
// stands in for the shape drawn in the editor.
namespace UnityEngine
{
    public class Collider2D : Behaviour
    {
        public bool OverlapPoint(Vector2 point)
        {
            Vector2 d = point - (Vector2)transform.position;
            return Mathf.Abs(d.x) <= 0.5f && Mathf.Abs(d.y) <= 0.5f;
        }
    }
}
