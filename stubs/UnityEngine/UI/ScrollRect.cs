// Stands in for UnityEngine.UI.ScrollRect: content moves by velocity, which decays each frame.
namespace UnityEngine.UI
{
    public class ScrollRect : MonoBehaviour
    {
        [SerializeField] RectTransform m_Content;
        [SerializeField] bool m_Horizontal = true;
        [SerializeField] bool m_Vertical = true;
        [SerializeField] bool m_Inertia = true;
        [SerializeField] float m_DecelerationRate = 0.135f;
        Vector2 m_Velocity;

        public Vector2 velocity { get => m_Velocity; set => m_Velocity = value; }

        void LateUpdate()
        {
            float dt = Time.unscaledDeltaTime;
            if (m_Velocity == Vector2.zero || dt <= 0) return;
            if (!m_Horizontal) m_Velocity.x = 0;
            if (!m_Vertical) m_Velocity.y = 0;
            // Content moves with no clamping or elasticity, unlike Unity's ScrollRect.
            if (m_Content != null) m_Content.anchoredPosition += m_Velocity * dt;
            m_Velocity = m_Inertia ? m_Velocity * Mathf.Pow(m_DecelerationRate, dt) : Vector2.zero;
            if (m_Velocity.sqrMagnitude < 1) m_Velocity = Vector2.zero;
        }
    }
}
