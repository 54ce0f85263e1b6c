/*
 * Shows the detail popup for one Card, passed as the first argument of Show. Refresh redraws
 * everything from that card: the card face, duplicate marker, localized name and description,
 * parameter rows, button states and prices. Equip, TakeOff, Upgrade and Sell change player state
 * through PlayerCards and Money, then call Refresh again so the popup matches the new state. Show
 * must receive a card at least once, because every other method reads the card field.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Default.Utils;
using Hangar.CardInfo;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Utils = Default.Utils.Utils;

namespace Hangar.CardInfo
{
    public class CardInfoPopup : Dordevel.UI.AbstractPopup
    {
        [SerializeField] private CardObject cardObject;
        [SerializeField] private GameObject duplicate;

        [SerializeField] private Text name;
        [SerializeField] private Text description;

        [SerializeField] private Transform paramsParent;

        [SerializeField] private Button upgradeButton;
        [SerializeField] private Button sellButton;
        [SerializeField] private Button selectButton; 
        [SerializeField] private Button takeOffButton; 

        [SerializeField] private Text sellPrice;
        [SerializeField] private Text upgradePrice;
        
        private Card card;

        private List<ParamField> paramElements;

        public void Refresh()
        {
            cardObject.Show(card);

            var isDuplicate = PlayerCards.IsDuplicate(card);
            duplicate.SetActive(isDuplicate);

            name.text = card.CardBase.Name.s().ToUpper();
            // When Description is empty, the raw Name plus "_descr" is used as the localization
            // key. For example, Name "laser" is looked up as "laser_descr".
            description.text = (string.IsNullOrEmpty(card.CardBase.Description) ? card.CardBase.Name + "_descr" : card.CardBase.Description).s(); 

            // The rows are collected once from paramsParent. Passing true also finds inactive
            // children, which matters because RefreshValues deactivates unused rows.
            if (paramElements == null || paramElements.Count == 0)
            {
                paramElements = paramsParent.GetComponentsInChildren<ParamField>(true).ToList();
            }

            // At Card.MaxLevel upgrade is disabled and the price shows "MAX". Upgrade checks the
            // same bound.
            upgradeButton.interactable = card.Level < Card.MaxLevel;

            // Exactly one of select and take-off is visible. Sell stays clickable even for
            // equipped cards, and Sell refuses those itself.
            var equipped = PlayerCards.Equipped.Contains(card);
            sellButton.interactable = true;
            selectButton.gameObject.SetActive(!equipped);
            takeOffButton.gameObject.SetActive(equipped);

            sellPrice.text = PlayerCards.GetSellPrice(card).ToString();
            // The price is looked up from the current level, the same level Upgrade charges for.
            upgradePrice.text = card.Level < Card.MaxLevel ? CardList.GetUpgradePrice(card.Level).ToString() : "MAX";

            RefreshValues();
        }

        public override void Show(object[] args = null)
        {
            if (args != null && args.Length > 0)
            {
                // A non-Card first argument throws an InvalidCastException. A null or empty args
                // keeps the previously shown card.
                card = (Card)args[0];
            }
            
            // Contents are filled before base.Show, so the popup appears already populated.
            Refresh();
            
            base.Show(args);
        }

        private void RefreshValues()
        {
            var valuesInfo = card.ValuesInfo;
            // rowIndex counts filled rows; every row from rowIndex on is hidden below, so
            // leftover rows from a card with more params do not stay visible.
            int rowIndex = 0;

            if (valuesInfo != null)
            {
                for (int i = 0; i < valuesInfo.Count; i++)
                {
                    // Rows are taken by index through GetElementOrClone. The loop below then hides
                    // everything from rowIndex up to paramElements.Count.
                    var element = paramElements.GetElementOrClone(rowIndex++);
                    // An empty Name falls back to the parameter's Type enum name, which is then
                    // localized.
                    element.Show(
                        CardList.GetParamIcon(valuesInfo[i].Type), 
                        string.IsNullOrEmpty(valuesInfo[i].Name) ? valuesInfo[i].Type.ToString().s() : valuesInfo[i].Name.s(),
                        valuesInfo[i].Value,
                        valuesInfo[i].NextLevelValue);
                }

            }

            while (rowIndex < paramElements.Count)
            {
                paramElements[rowIndex++].gameObject.SetActive(false);
            }
        }

        public void Equip()
        {
            PlayerCards.EquipCard(card);
            Refresh();
        }
        
        public void TakeOff()
        {
            // A false result from PullOffCard means the card stayed equipped, so a note appears by
            // the button. Refresh runs in both cases.
            if (!PlayerCards.PullOffCard(card))
            {
                NotePopup.Show(
                    takeOffButton.transform.position,
                    new Vector3(-150, 60, 0),
                    NotePopup.Allow.LeftBottom,
                    "putoff_error".s().ToUpper());
            }
        
            Refresh();
        }

        public void Upgrade()
        {
            // This repeats the button's interactable rule, because the method can also be called
            // directly.
            if (card.Level >= Card.MaxLevel)
            {
                return;
            }
            
            var price = CardList.GetUpgradePrice(card.Level);
            // The player is charged before LevelUpCard, and only when Money.Check passes.
            if (!Money.Check(Money.Param.Money, price))
            {
                NotePopup.Show(
                    upgradeButton.transform.position, 
                    new Vector3(-120, 60, 0), 
                    NotePopup.Allow.LeftBottom, 
                    "no_money".s().ToUpper());
                
                return;
            }

            Money.Add(Money.Param.Money, -price);
            PlayerCards.LevelUpCard(card);
            // Values are recomputed after the level change so the parameter rows show the new
            // level.
            card.RefreshValues();
            Refresh();
        }

        public void Sell()
        {
            // Equipped cards cannot be sold. A note explains this instead of a disabled button.
            if (PlayerCards.Equipped.Contains(card))
            {
                NotePopup.Show(
                    sellButton.transform.position,
                    new Vector3(120, 60, 0),
                    NotePopup.Allow.RightBottom,
                    "sell_error".s().ToUpper());

                return;
            }

            PlayerCards.SellCard(card);

            // Success is judged by whether the card left PlayerCards.Cards. If it did, the popup
            // closes. If not, the error note is shown and the view is redrawn.
            if (!PlayerCards.Cards.Contains(card))
            {
                OnBackPressed();
            }
            else
            {
                NotePopup.Show(
                    sellButton.transform.position,
                    new Vector3(120, 60, 0),
                    NotePopup.Allow.RightBottom,
                    "sell_error".s().ToUpper());

                Refresh();
            }
        }
    }
}
