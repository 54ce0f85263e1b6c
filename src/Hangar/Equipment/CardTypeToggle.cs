/*
 * Raises an event carrying the configured card type when the Toggle turns on, and tints an
 * optional graphic to match the toggle state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Hangar.Equipment
{
    [RequireComponent(typeof(Toggle))]
    public class CardTypeToggle : MonoBehaviour
    {
        [System.Serializable]
        public class ToggleEvent : UnityEvent<CardBase.CardType> { }

        [SerializeField] private CardBase.CardType cardType;
        [SerializeField] private ToggleEvent onPress;
        [SerializeField] private Image targetGraphics;
        [SerializeField] private Color normalColor;
        [SerializeField] private Color selectedColor;

        private void Awake()
        {
            Toggle toggle = GetComponent<Toggle>();
            toggle.onValueChanged.AddListener(OnToggle);
            // The starting tint follows the toggle's state at Awake.
            if(targetGraphics != null) targetGraphics.color =toggle.isOn ? selectedColor : normalColor;
        }

        private void OnToggle(bool state)
        {
            // Turning off only recolors the graphic; the event fires only on the switch to on.
            if(state) onPress.Invoke(cardType);
            if (targetGraphics != null) targetGraphics.color = state ? selectedColor : normalColor;
        }
    }
}
