// Stands in for UnityEngine.Camera: a perspective projection over the Screen size.
namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] float m_FieldOfView = 60;
        [SerializeField] float m_NearClipPlane = 0.3f;

        public float fieldOfView { get => m_FieldOfView; set => m_FieldOfView = value; }
        public int pixelWidth => Screen.width;
        public int pixelHeight => Screen.height;
        public float aspect => (float)Screen.width / Screen.height;

        /// <summary>The first active, enabled camera.</summary>
        public static Camera main
        {
            get
            {
                foreach (Camera c in Object.FindObjectsOfType<Camera>())
                    if (c != null && c.isActiveAndEnabled) return c;
                return null;
            }
        }

        float TanHalf => Mathf.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);

        /// <summary>Screen pixels; z is the depth in front of the camera (negative behind it).</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float z = Mathf.Abs(p.z) < 1e-6f ? 1e-6f : p.z;
            float nx = p.x / (z * TanHalf * aspect), ny = p.y / (z * TanHalf);
            return new Vector3((nx + 1) * 0.5f * pixelWidth, (ny + 1) * 0.5f * pixelHeight, p.z);
        }

        /// <summary>Ray from the near plane through a screen pixel.</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float nx = position.x / pixelWidth * 2 - 1, ny = position.y / pixelHeight * 2 - 1;
            Vector3 d = transform.rotation * new Vector3(nx * TanHalf * aspect, ny * TanHalf, 1);
            return new Ray(transform.position + d * m_NearClipPlane, d);
        }
    }
}
