/*
 * Wraps a Text label and exposes its string as text. The Text is the serialized one or, if none is
 * set, the Text on the same object, which is looked up on first use and then kept.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// A tank name label over its Text.
    /// </summary>
    public class NameTextField : MonoBehaviour
    {
        [SerializeField] private Text textComponent;

        public Text TextComponent
        {
            get
            {
                if (textComponent == null)
                    textComponent = GetComponent<Text>();
                return textComponent;
            }
        }

        public string text
        {
            get { return TextComponent.text; }
            set { TextComponent.text = value; }
        }
    }
}
