// Stands in for Unity's engine: Camera (orthographic, over the whole screen).
namespace UnityEngine
{
    public sealed class Camera : Behaviour
    {
        internal float m_orthographicSize = 5f;
        internal Color m_backgroundColor = new Color(0.19f, 0.3f, 0.47f, 1f);
        internal RenderTexture m_targetTexture;

        public float orthographicSize { get { return m_orthographicSize; } set { m_orthographicSize = value; } }
        public float aspect { get { return (float)Screen.width / Screen.height; } }
        public Color backgroundColor { get { return m_backgroundColor; } set { m_backgroundColor = value; } }
        public RenderTexture targetTexture { get { return m_targetTexture; } set { m_targetTexture = value; } }

        // The enabled camera on an active scene GameObject tagged MainCamera.
        public static Camera main
        {
            get
            {
                foreach (GameObject go in Lifecycle.s_objects)
                {
                    if (!go.m_destroyed && go.m_tag == "MainCamera" && go.activeInHierarchy && !go.IsAsset)
                    {
                        Camera c = go.GetComponent<Camera>();
                        if (c != null && c.m_enabled)
                        {
                            return c;
                        }
                    }
                }
                return null;
            }
        }

        // Screen pixels (z = distance in front of the camera) to world.
        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            // Unity applies the camera's rotation and viewport rect here. This stub only adds the
            // camera position, so its result differs from Unity's for a rotated camera or a
            // partial viewport, and the same holds in WorldToScreenPoint.
            Vector3 c = transform.position;
            float h = m_orthographicSize;
            return new Vector3(c.x + (p.x / Screen.width - 0.5f) * 2f * h * aspect, c.y + (p.y / Screen.height - 0.5f) * 2f * h, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 w)
        {
            Vector3 c = transform.position;
            float h = m_orthographicSize;
            return new Vector3(((w.x - c.x) / (2f * h * aspect) + 0.5f) * Screen.width, ((w.y - c.y) / (2f * h) + 0.5f) * Screen.height, w.z - c.z);
        }
    }
}
