// Stands in for UnityEngine.Material, Texture and Sprite (asset placeholders with a name).
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        public Color color = Color.white;
        [SerializeField] Vector2 m_MainTextureOffset;
        [SerializeField] Vector2 m_MainTextureScale = Vector2.one;
        readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        internal Material() { }

        public Material(Material source)
        {
            if (source == null) return;
            name = source.name;
            color = source.color;
            m_MainTextureOffset = source.m_MainTextureOffset;
            m_MainTextureScale = source.m_MainTextureScale;
            foreach (var kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Vector2 mainTextureOffset { get => m_MainTextureOffset; set => m_MainTextureOffset = value; }
        public Vector2 mainTextureScale { get => m_MainTextureScale; set => m_MainTextureScale = value; }

        /// <summary>"_Color" is the main colour; other names are kept aside.</summary>
        public void SetColor(string propertyName, Color value)
        {
            if (propertyName == "_Color") color = value;
            else colors[propertyName] = value;
        }

        public Color GetColor(string propertyName) =>
            propertyName == "_Color" ? color : colors.TryGetValue(propertyName, out Color c) ? c : Color.clear;
    }

    public class Texture : Object
    {
        internal Texture() { }
    }

    public sealed class Sprite : Object
    {
        internal Sprite() { }
    }
}
