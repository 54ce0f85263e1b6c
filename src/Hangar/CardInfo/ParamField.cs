/*
 * Shows one parameter row, made of an icon, a label and a value formatted from a serialized format
 * string. RefreshValues in CardInfoPopup hides rows it does not need and calls Show on the rest.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CardInfo
{
    public class ParamField : MonoBehaviour
    {
        [SerializeField] private string format;
        [SerializeField] private string formatWithLevel;
        [SerializeField] private Image icon;
        [SerializeField] private Text name;
        [SerializeField] private Text value;

        public void Show(Sprite icon, string name, string value, string nextLevelValue)
        {
            this.icon.sprite = icon;
            this.name.text = name;
            // The next-level format is chosen only when nextLevelValue is non-empty. Value "10"
            // with next "12" goes through formatWithLevel; with next null it goes through format.
            this.value.text = string.Format(
                string.IsNullOrEmpty(nextLevelValue) ? format : formatWithLevel, 
                value, 
                nextLevelValue);

            // Reactivates the row in case an earlier Refresh hid it.
            gameObject.SetActive(true);
        }
    }
}
