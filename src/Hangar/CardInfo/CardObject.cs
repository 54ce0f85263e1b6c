/*
 * Draws a compact card face: rarity frame from CardList, card icon, power and level numbers, and
 * an optional special-type badge. CardInfoPopup calls Show on every Refresh, so every field is
 * overwritten each time.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CardInfo
{
    public class CardObject : MonoBehaviour
    {
        [SerializeField] private Image field;
        [SerializeField] private Image icon;

        [SerializeField] private Text power;
        [SerializeField] private Text level;

        [SerializeField] private Image typeIcon;


        public void Show(Card card)
        {
            field.sprite = CardList.GetCardField(card.Rare);
            icon.sprite = card.CardBase.Icon;
            power.text = card.Power.ToString();
            level.text = card.Level.ToString();

            typeIcon.sprite = card.CardBase.SpecialIcon;
            // The badge is hidden when the card has no SpecialIcon, so no empty image is shown.
            typeIcon.gameObject.SetActive(card.CardBase.SpecialIcon != null);
        }
    }
}
