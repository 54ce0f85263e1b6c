// Stands in for UnityEngine.Collider and BoxCollider (plain shapes for queries and triggers).
using UnityEngine.Internal;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] bool m_IsTrigger;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
        public Rigidbody attachedRigidbody => gameObject == null ? null : GetComponentInParent<Rigidbody>(true);

        /// <summary>The collider as a world-space shape.</summary>
        internal abstract Shape GetShape();
    }

    public class BoxCollider : Collider
    {
        [SerializeField] Vector3 m_Center;
        [SerializeField] Vector3 m_Size = Vector3.one;

        public Vector3 center { get => m_Center; set => m_Center = value; }
        public Vector3 size { get => m_Size; set => m_Size = value; }

        internal override Shape GetShape()
        {
            Vector3 s = transform.lossyScale;
            Quaternion r = transform.rotation;
            return new Shape
            {
                box = true,
                c = transform.TransformPoint(m_Center),
                ax = new[] { r * Vector3.right, r * Vector3.up, r * Vector3.forward },
                h = new Vector3(Mathf.Abs(m_Size.x * s.x), Mathf.Abs(m_Size.y * s.y), Mathf.Abs(m_Size.z * s.z)) * 0.5f,
            };
        }
    }
}

namespace UnityEngine.Internal
{
    /// <summary>World-space oriented box (axes ax, half extents h) or sphere (radius r) around c.</summary>
    internal struct Shape
    {
        public bool box;
        public Vector3 c;
        public Vector3[] ax;
        public Vector3 h;
        public float r;

        /// <summary>Ray entry distance along unit d into a box; no hit when the origin is inside.</summary>
        public bool Ray(Vector3 o, Vector3 d, float max, out float t)
        {
            t = 0;
            Vector3 p = o - c;
            float tin = float.NegativeInfinity, tout = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                float po = Vector3.Dot(p, ax[i]), dd = Vector3.Dot(d, ax[i]), hi = h[i];
                if (Mathf.Abs(dd) < 1e-9f)
                {
                    if (po < -hi || po > hi) return false;
                    continue;
                }
                float t1 = (-hi - po) / dd, t2 = (hi - po) / dd;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tin) tin = t1;
                if (t2 < tout) tout = t2;
                if (tin > tout) return false;
            }
            t = tin;
            return tin >= 0 && tin <= max;
        }

        /// <summary>The point of the box nearest to q.</summary>
        public Vector3 Closest(Vector3 q)
        {
            Vector3 p = q - c, res = c;
            for (int i = 0; i < 3; i++)
                res += ax[i] * Mathf.Clamp(Vector3.Dot(p, ax[i]), -h[i], h[i]);
            return res;
        }

        public bool Overlaps(Shape o)
        {
            if (!o.box) return (Closest(o.c) - o.c).sqrMagnitude <= o.r * o.r;
            if (!box) return o.Overlaps(this);
            // separating axis test over both boxes' axes and their cross products
            Vector3 d = o.c - c;
            for (int i = 0; i < 15; i++)
            {
                Vector3 l = i < 3 ? ax[i] : i < 6 ? o.ax[i - 3] : Vector3.Cross(ax[(i - 6) / 3], o.ax[(i - 6) % 3]);
                if (l.sqrMagnitude < 1e-8f) continue;
                float ra = 0, rb = 0;
                for (int k = 0; k < 3; k++)
                {
                    ra += h[k] * Mathf.Abs(Vector3.Dot(ax[k], l));
                    rb += o.h[k] * Mathf.Abs(Vector3.Dot(o.ax[k], l));
                }
                if (Mathf.Abs(Vector3.Dot(d, l)) > ra + rb) return false;
            }
            return true;
        }
    }
}
