/*
 * Shows one equipped card's icon in a slot, or hides the slot when given null; which icon is used
 * depends on the card type.
 */
using UnityEngine;
using UnityEngine.UI;

public class CardSlot : MonoBehaviour
{
    [SerializeField] private Image icon;

    private Card card;
    public Card Card => card;

    public void PlaceCard(Card card)
    {
        this.card = card;
        if (this.card != null)
        {
            // ActionWeapon card bases must be ActionWeaponCardBase or the cast throws; the icon
            // comes from the weapon list entry matching its ActionWeaponID.
            if (card.CardBase.Type == CardBase.CardType.ActionWeapon)
            {
                icon.sprite = Data.WeaponList.GetActionWeapon(((ActionWeaponCardBase)card.CardBase).ActionWeaponID).ButtonIcon;
            }
            else if (card.CardBase.Type == CardBase.CardType.Passive)
            {
                icon.sprite = ((PassiveCardBase)card.CardBase).SmallIcon;
            }
            else
            {
                icon.sprite = this.card.CardBase.Icon;
            }
            icon.gameObject.SetActive(true);
            gameObject.SetActive(true);
        }
        else
        {
            icon.gameObject.SetActive(false);
            gameObject.SetActive(false);
        }
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
