// Stands in for UnityEngine.Canvas and CanvasGroup (overlay canvas in screen pixels).
namespace UnityEngine
{
    public class Canvas : Behaviour
    {
        /// <summary>The outermost canvas above (or this one).</summary>
        public Canvas rootCanvas
        {
            get
            {
                Canvas root = this;
                for (Transform t = transform.parent; t != null; t = t.parent)
                {
                    Canvas c = t.GetComponent<Canvas>();
                    if (c != null) root = c;
                }
                return root;
            }
        }

        /// <summary>The root canvas's local scale.</summary>
        public float scaleFactor => rootCanvas.transform.localScale.x;
    }

    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1;
        [SerializeField] bool m_Interactable = true;
        [SerializeField] bool m_BlocksRaycasts = true;

        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        public bool blocksRaycasts { get => m_BlocksRaycasts; set => m_BlocksRaycasts = value; }

        /// <summary>False when an enabled group on t or above fails the test.</summary>
        internal static bool AllowAbove(Transform t, System.Func<CanvasGroup, bool> allows)
        {
            for (; t != null; t = t.parent)
            {
                CanvasGroup g = t.GetComponent<CanvasGroup>();
                if (g != null && g.enabled && !allows(g)) return false;
            }
            return true;
        }
    }
}
