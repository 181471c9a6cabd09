// Stand-in for Unity's UnityEngine.Camera (engine not available here): an orthographic camera that draws nothing.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        private static readonly List<Camera> cameras = new List<Camera>();

        // What the screen holds: the colour the last Render cleared it to (Texture2D.ReadPixels reads it).
        internal static Color screenColor = Color.black;

        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private Color m_BackgroundColor = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0.019607844f);
        [SerializeField] private CameraClearFlags m_ClearFlags = CameraClearFlags.Skybox;

        public Camera()
        {
            cameras.Add(this);
        }

        // Unity gives the first enabled camera tagged MainCamera; there are no tags here, so the first active one.
        public static Camera main
        {
            get
            {
                cameras.RemoveAll(c => c == null);
                return cameras.Find(c => c.isActiveAndEnabled);
            }
        }

        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public Color backgroundColor { get => m_BackgroundColor; set => m_BackgroundColor = value; }
        public CameraClearFlags clearFlags { get => m_ClearFlags; set => m_ClearFlags = value; }

        public void Render()
        {
            screenColor = backgroundColor;
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            Vector3 p = transform.position;
            float h = orthographicSize, w = h * Screen.width / Screen.height;
            return new Vector3(p.x + (position.x / Screen.width * 2f - 1f) * w, p.y + (position.y / Screen.height * 2f - 1f) * h, p.z + position.z);
        }
    }
}
