// Stands in for UnityEngine.Light (enabled via Behaviour; colour and intensity held).
namespace UnityEngine
{
    public class Light : Behaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] float m_Intensity = 1;

        public Color color { get => m_Color; set => m_Color = value; }
        public float intensity { get => m_Intensity; set => m_Intensity = value; }
    }
}
