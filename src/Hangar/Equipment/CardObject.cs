/*
 * Drives one card tile in the equipment list. Show fills its visuals and stores the callbacks, and
 * pointer events sort each gesture into a click, a list scroll or a card drag. A dragged tile
 * leaves its parent to follow the pointer, the drop callback decides the outcome, and Return puts
 * the tile back.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using DG.Tweening;

namespace Hangar.Equipment
{
    public class CardObject : MonoBehaviour, IEndDragHandler, IDragHandler, IPointerClickHandler, IPointerDownHandler
    {
        [SerializeField] private Image icon;
        [SerializeField] private Text powerText;
        [SerializeField] private Text levelText;
        [SerializeField] private Image typeIcon;
        [SerializeField] private Image fieldImage;
        [SerializeField] private GameObject selectButton;
        [SerializeField] private GameObject selectedNote;

        private Card card;
        public Card Card => card;

        private Action<CardObject, PointerEventData> onDrop;
        private Action<CardObject> onClick;

        /// <summary>
        /// Set by OnPointerDown and read by OnDrag and OnPointerClick to measure movement since the
        /// press.
        /// </summary>
        private Vector2 dragStartPosition = Vector2.zero;

        private Transform oldParent;

        int siblingIndex;

        Action<float> onScrollDrag;

        bool drag;
        public bool IsDrag => drag;

        Action<Card> onEquip;

        public void Show(Card card, bool equipped, Action<Card> onEquip, Action<CardObject, PointerEventData> onDrop, Action<CardObject> onClick, Action<float> onScrollDrag)
        {
            this.card = card;
            icon.sprite = card.CardBase.Icon;
            powerText.text = card.Power.ToString();
            levelText.text = card.Level.ToString();
            typeIcon.sprite = card.CardBase.SpecialIcon;
            typeIcon.gameObject.SetActive(card.CardBase.SpecialIcon != null);
            fieldImage.sprite = Data.CardList.GetCardField(card.Rare);
            fieldImage.raycastTarget = true;
            this.onEquip = onEquip;
            this.onDrop = onDrop;
            this.onClick = onClick;
            this.onScrollDrag = onScrollDrag;
            selectButton.SetActive(!equipped);
            selectedNote.SetActive(equipped);
            gameObject.SetActive(true);
            drag = false;
        }

        private void StartDrag(PointerEventData eventData)
        {
            siblingIndex = transform.GetSiblingIndex();
            // With its raycasts off, the raycast made at drop time reports what lies under the
            // tile; OnEndDrag and Show turn them back on.
            fieldImage.raycastTarget = false;
            // The old parent and sibling index are kept so Return can put the tile back at its
            // list position.
            oldParent = transform.parent;
            transform.SetParent(transform.parent.parent.parent);
            transform.position = eventData.position;
            drag = true;
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            // Only real card drags report a drop; drag stays true until Return resets it.
            if (!drag) return;
            if (onDrop != null) onDrop(this, eventData);
            fieldImage.raycastTarget = true;
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (drag)
            {
                transform.position = eventData.position;
            }
            else
            { 
                var dragVector = eventData.position - dragStartPosition;
                // && binds tighter than ||. The gesture scrolls when sideways travel is under 10%
                // of screen width, or when vertical travel tops 5% of screen height and this
                // frame's move is mostly vertical; otherwise a drag starts. On a 1000px wide
                // screen a 60px sideways move scrolls. A zero delta.y makes the ratio infinite or
                // NaN, which fails the test.
                if (Mathf.Abs(dragVector.x)/Screen.width < 0.1f || Mathf.Abs(dragVector.y)/Screen.height > 0.05f && Mathf.Abs(eventData.delta.x / eventData.delta.y) < 0.4f)
                {
                    if (onScrollDrag != null) onScrollDrag(eventData.delta.y);
                } 
                else StartDrag(eventData);
            }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // A click counts only if the pointer moved less than 10 pixels from the press: a (6,
            // 8) move has a squared length of 100 and is not a click.
            if ((eventData.position - dragStartPosition).sqrMagnitude < 100 && onClick != null)
            {
                onClick(this);
            }
        }

        public void Return()
        {
            transform.SetParent(oldParent);
            transform.localPosition = Vector3.zero;
            transform.SetSiblingIndex(siblingIndex);
            drag = false;
        }

        public void OnSelect()
        {
            if (onEquip != null) onEquip(card);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            dragStartPosition = eventData.position;
        }
    }
}
