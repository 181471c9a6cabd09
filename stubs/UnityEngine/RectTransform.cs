// Stand-in for Unity's UnityEngine.RectTransform (engine not available here).
namespace UnityEngine
{
    public sealed class RectTransform : Transform
    {
        public Vector2 anchoredPosition
        {
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }

        public Vector2 offsetMax { get; set; }
    }
}
