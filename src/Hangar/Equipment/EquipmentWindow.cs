/*
 * Runs the equipment screen: a row of slots for equipped ActionWeapon and Passive cards and a
 * scrolling pool of CardObject tiles filtered by the chosen type. Each tile gets this window's
 * Equip, DropCard, CardSelect and DragCardsScroll as callbacks, so tile gestures come back here.
 * Drops raycast through the window's GraphicRaycaster to find the target, then equip through
 * PlayerInfo.PlayerCards. Init must run before Show, since it gathers the slots, tiles and
 * raycaster.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Dordevel.UI;
using DG.Tweening;
using System.Linq;
using Hangar.CardInfo;

namespace Hangar.Equipment
{
    public class EquipmentWindow : AbstractScreen
    {
        [SerializeField] private Transform cardsField;
        [SerializeField] private Transform cardsScroll;
        [SerializeField] private Transform cardSlotsParent;

        private CardSlot[] cardSlots;

        private enum RaycastTargetType
        {
            None,
            Slot,
            SlotsField,
            CardScroll
        }
        private RaycastTargetType pointerTarget;
        private CardSlot pointerTargetSlot;

        private List<CardObject> cardObjects;

        private CardBase.CardType selectedType;

        public enum SortType
        {
            Power,
            Rare,
            Level
        }

        private SortType sortType;

        private ScrollRect cardsScrollRect;
        private GraphicRaycaster raycaster;

        /// <summary>
        /// False until the first pool build and reset by ShowType, so tile order is set only on
        /// those builds.
        /// </summary>
        bool listRefreshed;

        HangarCamera hangarCamera;

        bool initialized;

        public override void Init()
        {
            cardSlots = cardSlotsParent.GetComponentsInChildren<CardSlot>();

            cardObjects = cardsField.GetComponentsInChildren<CardObject>().ToList();
            cardsScrollRect = cardsScroll.GetComponent<ScrollRect>();

            raycaster = GetComponent<GraphicRaycaster>();

            base.Init();
            // Init can run more than once; the flag keeps the change listener from being added
            // twice, and OnDestroy removes it.
            if (!initialized)
            {
                PlayerInfo.PlayerCards.OnCardsChange.AddListener(OnCardsUpdate);
                initialized = true;
            }
        }

        private void GetPointerTarget(PointerEventData eventData)
        {
            var list = new List<RaycastResult>();
            raycaster.Raycast(eventData, list);
            pointerTarget = RaycastTargetType.None;
            pointerTargetSlot = null;
            // A CardSlot hit wins and ends the search; otherwise the last scroll or slots-field
            // hit in the result list decides the target.
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].gameObject.transform == cardsScroll)
                {
                    pointerTarget = RaycastTargetType.CardScroll;
                }
                else if (list[i].gameObject.transform == cardSlotsParent)
                {
                    pointerTarget = RaycastTargetType.SlotsField;
                } 
                else
                {
                    var slot = list[i].gameObject.GetComponent<CardSlot>();
                    if (slot != null)
                    {
                        pointerTargetSlot = slot;
                        pointerTarget = RaycastTargetType.Slot;
                        break;
                    }
                }
            }
        }

        private void DropCard(CardObject cardObject, PointerEventData eventData)
        {
            GetPointerTarget(eventData);
            // Dropping back on the list, or dragging an already equipped card, puts the tile back
            // with no change and no rebuild.
            if (pointerTarget == RaycastTargetType.CardScroll || PlayerInfo.PlayerCards.Equipped.Contains(cardObject.Card))
            {
                cardObject.Return();
                return;
            }
            if (cardObject.Card.CardBase.Type != CardBase.CardType.ActionWeapon && cardObject.Card.CardBase.Type != CardBase.CardType.Passive)
            {
                // Cards other than ActionWeapon and Passive take no slot and are equipped wherever
                // they are dropped.
                PlayerInfo.PlayerCards.EquipCard(cardObject.Card);
            }
            else if (pointerTarget == RaycastTargetType.Slot)
            {
                // Over an occupied slot the cards swap: the old card comes off first, and if the
                // new one then fails to equip, the slot stays empty.
                if (pointerTargetSlot != null && pointerTargetSlot.Card != null)
                {
                    if (PlayerInfo.PlayerCards.PullOffCard(pointerTargetSlot.Card))
                    {
                        pointerTargetSlot.PlaceCard(null);
                        if (PlayerInfo.PlayerCards.EquipCard(cardObject.Card))
                        {
                            pointerTargetSlot.PlaceCard(cardObject.Card);
                        }
                    }
                }
            } 
            else
            {
                for (int i = 0; i < cardSlots.Length; i++)
                {
                    // Anywhere else the card goes into the first empty slot; && keeps EquipCard
                    // from being tried on filled slots, and with no empty slot nothing is
                    // equipped.
                    if (cardSlots[i].Card == null && PlayerInfo.PlayerCards.EquipCard(cardObject.Card))
                    {
                        cardSlots[i].PlaceCard(cardObject.Card);
                        break;
                    }
                }
            }
            cardObject.Return();
            RefreshPool();
        }

        private void OnCardsUpdate(Card card)
        {
            // The changed card is ignored; a hidden window skips the redraw because Show redraws
            // when it opens.
            if (isActiveAndEnabled)
            {
                RefreshSlots();
                RefreshPool();
            }
                
        }

        private void CardSelect(CardObject cardObject)
        {
            ScreenController.Show<CardInfoPopup>(new object[] { cardObject.Card });
            Amplitude.Instance.logEvent("card_info");
        }

        private void DragCardsScroll(float delta)
        {
            cardsField.transform.localPosition += new Vector3(0, delta);
            // Moving the content and adding the same delta to the ScrollRect velocity makes a
            // vertical swipe begun on a tile scroll the list and keep its inertia.
            cardsScrollRect.velocity += new Vector2(0, delta);
        }

        public override void Show(object[] args = null)
        {
            if (args != null && args.Length > 0)
            {
                // A camera passed once is kept for later Shows without arguments; a first argument
                // that is not a camera clears it through as.
                hangarCamera = args[0] as HangarCamera;
            }
            base.Show(args);
            RefreshSlots();
            if (hangarCamera != null)
            {
                hangarCamera.MovePosition(HangarCamera.CameraPositionType.Right);
            }
            RefreshPool();
        }

        private void RefreshSlots()
        {
            int slotIndex = 0;
            // Equipped ActionWeapon and Passive cards fill the slots in equipped order, and
            // leftover slots are cleared; more such cards than slots would index past the array.
            for (int i = 0; i < PlayerInfo.PlayerCards.Equipped.Count; i++)
            {
                if (PlayerInfo.PlayerCards.Equipped[i].CardBase.Type == CardBase.CardType.ActionWeapon || PlayerInfo.PlayerCards.Equipped[i].CardBase.Type == CardBase.CardType.Passive)
                {
                    cardSlots[slotIndex].PlaceCard(PlayerInfo.PlayerCards.Equipped[i]);
                    slotIndex++;
                }
            }

            while (slotIndex< cardSlots.Length)
            {
                cardSlots[slotIndex++].PlaceCard(null);
            }
        }

        private void RefreshPool()
        {
            var list = new List<Card>();
            for (int i = 0; i < PlayerInfo.PlayerCards.Cards.Count; i++)
            {
                // The ActionWeapon tab also lists Passive cards.
                if (PlayerInfo.PlayerCards.Cards[i].CardBase.Type == selectedType
                    || (selectedType == CardBase.CardType.ActionWeapon && PlayerInfo.PlayerCards.Cards[i].CardBase.Type == CardBase.CardType.Passive))
                {
                    list.Add(PlayerInfo.PlayerCards.Cards[i]);
                }
            }

            switch (sortType)
            {
                case SortType.Power:
                    // Reversing the ascending order puts the highest first; cards with equal power
                    // end up in the reverse of their order in Cards.
                    list = list.OrderBy(x => x.Power).Reverse().ToList();
                    break;
                case SortType.Rare:
                    // OrderByDescending is stable, so rarity sorts high to low with power high to
                    // low inside each rarity: (1, 50), (2, 10), (2, 30) as (rare, power) become
                    // (2, 30), (2, 10), (1, 50).
                    list = list.OrderBy(x => x.Power).Reverse().OrderByDescending(x => x.Rare).ToList();
                    break;
                case SortType.Level:
                    list = list.OrderBy(x => x.Level).Reverse().ToList();
                    break;
            }


            int objIndex = 0;
            for (int i = 0; i < list.Count; i++)
            {
                var equipped = PlayerInfo.PlayerCards.Equipped.Contains(list[i]);

                // The tile for each index comes from GetElementOrClone and is moved under the
                // list; tiles past the list's end are hidden below.
                var cardObject = Default.Utils.Utils.GetElementOrClone(cardObjects, objIndex++);
                cardObject.Show(list[i], equipped, Equip, DropCard, CardSelect, DragCardsScroll);
                cardObject.transform.SetParent(cardsField);
                // On the first build after a type change each tile takes its list place and
                // equipped cards move to the top, so later refreshes don't reshuffle tiles under
                // the player.
                if(!listRefreshed)
                {
                    cardObject.transform.SetSiblingIndex(equipped ? 0 : i);
                }
            }

            while (objIndex < cardObjects.Count)
            {
                cardObjects[objIndex++].Hide();
            }

            listRefreshed = true;
        }

        /// <summary>
        /// Serves as the tiles' equip callback; the rebuild switches the tile to its equipped look.
        /// </summary>
        public void Equip(Card card)
        {
            PlayerInfo.PlayerCards.EquipCard(card);
            RefreshPool();
        }

        public void ShowType(CardBase.CardType type)
        {
            selectedType = type;
            listRefreshed = false;
            RefreshPool();
        }

        private void OnDestroy()
        {
            PlayerInfo.PlayerCards.OnCardsChange.RemoveListener(OnCardsUpdate);
        }
    }
}
