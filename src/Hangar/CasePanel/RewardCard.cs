/*
 * Shows one card from a case reward: rarity frame, icon, power, optional special badge and
 * duplicate marker. It keeps the Card so that CaseOpen.SellDuplicates can find this view by
 * reference.
 */
using Data;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CasePanel
{
    public class RewardCard : MonoBehaviour
    {
        [SerializeField] private Image field;
        [SerializeField] private Image icon;
        [SerializeField] private Image typeIcon;
        [SerializeField] private Text power;
        [SerializeField] private GameObject duplicate;
        
        private Card card;
        public Card Card => card;

        public void Show(Card card, bool isDuplicate)
        {
            this.card = card;
            
            field.sprite = CardList.GetCardField(card.Rare);
            typeIcon.sprite = card.CardBase.SpecialIcon;
            // The badge is hidden when the card has no SpecialIcon.
            typeIcon.gameObject.SetActive(card.CardBase.SpecialIcon != null);
            power.text = card.Power.ToString();
            icon.sprite = card.CardBase.Icon;
            duplicate.SetActive(isDuplicate);
        }
    }
}
