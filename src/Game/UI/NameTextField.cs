using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// A tank name label; names longer than maxLength are cut with an ellipsis.
    /// </summary>
    public class NameTextField : MonoBehaviour
    {
        [SerializeField] private Text textComponent;
        [SerializeField] private int maxLength = 14;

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
            set
            {
                string s = value ?? string.Empty;
                TextComponent.text = s.Length > maxLength ? s.Substring(0, maxLength - 1) + "…" : s;
            }
        }
    }
}
