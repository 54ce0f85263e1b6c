// Stands in for UnityEngine.Renderer, MeshRenderer and TrailRenderer (state holders; material access gives per-renderer copies).
namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] bool m_Enabled = true;
        [SerializeField] Material[] m_Materials = new Material[0];
        bool instanced;

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }

        /// <summary>This renderer's own copy of the first material (made on first access).</summary>
        public Material material { get { Instance(); return m_Materials.Length > 0 ? m_Materials[0] : null; } }

        /// <summary>This renderer's own copies of all materials.</summary>
        public Material[] materials
        {
            get { Instance(); return (Material[])m_Materials.Clone(); }
            set { m_Materials = value == null ? new Material[0] : (Material[])value.Clone(); instanced = false; }
        }

        void Instance()
        {
            if (instanced) return;
            instanced = true;
            if (m_Materials.Length == 0) m_Materials = new Material[1];
            else m_Materials = (Material[])m_Materials.Clone();
            for (int i = 0; i < m_Materials.Length; i++)
                m_Materials[i] = m_Materials[i] == null ? new Material() : new Material(m_Materials[i]) { name = m_Materials[i].name + " (Instance)" };
        }
    }

    public class MeshRenderer : Renderer { }

    public class TrailRenderer : Renderer
    {
        [SerializeField] float m_Time = 5;

        public float time { get => m_Time; set => m_Time = value; }
        /// <summary>Drops the drawn trail (nothing is kept here).</summary>
        public void Clear() { }
    }
}
