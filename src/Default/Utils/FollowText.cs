/*
 * Keeps this element, such as an icon, beside a Text on its right or left, spacing units from the
 * text's drawn edge. SetIcon reads the text's preferred width and, by side and alignment, sets
 * this element's pivot and anchored x, and can shift the text by half this element's width to
 * centre the pair. Start caches the rect transforms and the text's starting position, OnEnable
 * repositions, and FixedUpdate repositions whenever the preferred width changes.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Default.Utils
{
    public class FollowText : MonoBehaviour
    {
        public enum Side
        {
            Right,
            Left
        }

        public Side side;
        public bool moveTextToCenter;
        public int spacing = 5;

        [SerializeField]
        private Text text;

        private RectTransform textRT;
        private RectTransform RT;

        private Image image;
        /// <summary>
        /// Width used by the last placement; FixedUpdate compares it with the live preferred width
        /// to notice text changes.
        /// </summary>
        private float m_TextWidth;
        /// <summary>
        /// Text position at Start, the base for the centring shift, so repeated SetIcon calls do
        /// not add the shift again.
        /// </summary>
        private Vector2 m_TextAnchoredPostion;

        private void Start()
        {
            if (text != null)
            {
                textRT = text.GetComponent<RectTransform>();
                m_TextAnchoredPostion = new Vector2(textRT.anchoredPosition.x, textRT.anchoredPosition.y);
                RT = GetComponent<RectTransform>();
                SetIcon();
            }
        }

        private void FixedUpdate()
        {
            if (text != null)
            {
                if (m_TextWidth != text.preferredWidth)
                {
                    SetIcon();
                }
            }
        }

        private void OnEnable()
        {
            // OnEnable can run before Start, which is why SetIcon calls Start itself when the
            // transforms are not cached yet.
            SetIcon();
        }

        [ContextMenu("Update Icon Position")]
        public void SetIcon()
        {
            if (textRT == null)
            {
                Start();
            }

            // A zero-width rect returns before m_TextWidth is updated, so FixedUpdate keeps
            // retrying while the preferred width differs from the last one placed.
            if (textRT.rect.width == 0f)
                return;

            m_TextWidth = text.preferredWidth;


            if (side == Side.Right)
            {
                // With the icon on the right, the text moves left by half the icon's width,
                // measured from its Start position; the pivot set next makes the computed x the
                // icon's left edge.
                if (moveTextToCenter)
                {
                    textRT.anchoredPosition = new Vector2(m_TextAnchoredPostion.x - (RT.sizeDelta.x / 2f), m_TextAnchoredPostion.y);
                }

                //set pivot
                RT.pivot = new Vector2(0f, RT.pivot.y);

                if (text.alignment == TextAnchor.MiddleCenter || text.alignment == TextAnchor.LowerCenter || text.alignment == TextAnchor.UpperCenter)
                {
                    // Centered text: moves from the text pivot to its right edge, then back by
                    // half the free space. Example: a rect 200 wide with pivot 0.5, text 80 wide
                    // and spacing 5 gives 100-60+5 = 45 from the text's x.
                    RT.anchoredPosition = new Vector2((textRT.rect.width * (1 - textRT.pivot.x)) - ((textRT.rect.width - m_TextWidth) / 2f) + spacing + textRT.anchoredPosition.x,
                     RT.anchoredPosition.y);
                }
                // Left-aligned text starts at its anchored x, so the icon goes one text width plus
                // spacing past it. Example: width 80, spacing 5 and text x 10 give 95. Only centre
                // and left alignments are handled on this side; right-aligned text leaves x
                // unchanged.
                if (text.alignment == TextAnchor.MiddleLeft || text.alignment == TextAnchor.LowerLeft || text.alignment == TextAnchor.UpperLeft)
                {
                    RT.anchoredPosition = new Vector2((m_TextWidth) +
               spacing + textRT.anchoredPosition.x,
               RT.anchoredPosition.y);
                }
            }

            else if (side == Side.Left)
            {
                // Mirror of the right side: the text moves right by half the icon's width, and
                // pivot 1 makes the computed x the icon's right edge.
                if (moveTextToCenter)
                {
                    textRT.anchoredPosition = new Vector2(m_TextAnchoredPostion.x + (RT.sizeDelta.x / 2f), m_TextAnchoredPostion.y);
                }

                //set pivot
                RT.pivot = new Vector2(1f, RT.pivot.y);

                if (text.alignment == TextAnchor.MiddleCenter || text.alignment == TextAnchor.LowerCenter || text.alignment == TextAnchor.UpperCenter)
                {
                    // Mirror of the right-side centered case: from the text pivot to its left
                    // edge, then on by half the free space, minus spacing.
                    RT.anchoredPosition = new Vector2(-(textRT.rect.width * textRT.pivot.x) + ((textRT.rect.width - m_TextWidth) / 2f) - spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
                }
                if (text.alignment == TextAnchor.MiddleLeft || text.alignment == TextAnchor.LowerLeft || text.alignment == TextAnchor.UpperLeft)
                {
                    RT.anchoredPosition = new Vector2(spacing + textRT.anchoredPosition.x, RT.anchoredPosition.y);
                }

                if (text.alignment == TextAnchor.MiddleRight || text.alignment == TextAnchor.LowerRight || text.alignment == TextAnchor.UpperRight)
                {
                    RT.anchoredPosition = new Vector2(-(m_TextWidth + spacing + textRT.anchoredPosition.x),
               RT.anchoredPosition.y);
                }
            }
        }
    }
}
