// Stands in for UnityEngine.Material and Sprite (asset placeholders with a name).
namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        [SerializeField] Vector2 m_MainTextureOffset;

        internal Material() { }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            color = source.color;
            m_MainTextureOffset = source.m_MainTextureOffset;
        }

        public Vector2 mainTextureOffset { get => m_MainTextureOffset; set => m_MainTextureOffset = value; }

        /// <summary>"_Color" is the main colour; other names are not kept.</summary>
        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") color = value;
        }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }
}
