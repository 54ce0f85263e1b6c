// Stands in for UnityEngine.UI.Graphic, Image and Text (state holders over RectTransforms in screen pixels).
using System;

namespace UnityEngine
{
    public enum TextAnchor { UpperLeft, UpperCenter, UpperRight, MiddleLeft, MiddleCenter, MiddleRight, LowerLeft, LowerCenter, LowerRight }
}

namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
        public RectTransform rectTransform => transform as RectTransform;

        /// <summary>True when this active raycast target's rect holds the screen point and no CanvasGroup above blocks raycasts.</summary>
        public virtual bool Raycast(Vector2 sp, Camera eventCamera) =>
            isActiveAndEnabled && m_RaycastTarget && Contains(sp) && CanvasGroup.AllowAbove(transform, g => g.blocksRaycasts);

        internal bool Contains(Vector2 sp)
        {
            RectTransform rt = rectTransform;
            if (rt == null) return false;
            // The screen point is used as a world point at the rect's depth, which holds only for
            // an overlay canvas; Raycast's camera is not used, unlike Unity, which hands it to
            // raycast filters.
            Vector3 local = rt.InverseTransformPoint(new Vector3(sp.x, sp.y, rt.position.z));
            return rt.rect.Contains(new Vector2(local.x, local.y));
        }
    }

    public abstract class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] int m_FontSize = 14;
        [SerializeField] TextAnchor m_Alignment;

        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
        public int fontSize { get => m_FontSize; set => m_FontSize = value; }
        public TextAnchor alignment { get => m_Alignment; set => m_Alignment = value; }

        string[] Lines => (m_Text ?? "").Split('\n');

        /// <summary>Estimate: half the font size per character of the longest line.</summary>
        public float preferredWidth
        {
            get
            {
                int longest = 0;
                foreach (string l in Lines) longest = Math.Max(longest, l.TrimEnd('\r').Length);
                return 0.5f * m_FontSize * longest;
            }
        }

        /// <summary>Estimate: the font size per line.</summary>
        public float preferredHeight => m_Text == null || m_Text.Length == 0 ? 0 : m_FontSize * Lines.Length;
    }
}
