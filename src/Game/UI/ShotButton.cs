/*
 * A press-and-hold fire button. It receives a delay getter and a shoot callback and polls the
 * delay every physics step to draw the reload shadow. It fires whenever the delay has run out
 * while the button is held and interactable. Pointer up and pointer exit both count as release.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Game.UI
{
    public class ShotButton : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public delegate float GetDelayAction();

        [SerializeField] private Image shadow;
        [SerializeField] private Image icon;
        [SerializeField] private float shadowFillStart;

        public bool ShowReload;
        public bool Interactable;

        [SerializeField] private float shadowFillEnd = 1f;

        /// <summary>
        /// Starts at 1, so a press before the first FixedUpdate does not fire. OnPointerDown reads
        /// this cached value and does not call the getter.
        /// </summary>
        private float delay = 1f;

        private GetDelayAction getDelay;
        private System.Action shoot;

        private bool initialized;

        public bool IsPressed => isPressed;

        private bool isPressed;

        private float shadowFillDelta;

        public void Init(GetDelayAction getDelayAction, System.Action shootAction, Sprite actionIcon)
        {
            getDelay = getDelayAction;
            shoot = shootAction;
            icon.gameObject.SetActive(actionIcon != null);
            icon.sprite = actionIcon;
            shadow.gameObject.SetActive(ShowReload);
            isPressed = false;
            Interactable = true;
            // The shadow's fill range, in image fill units. With start 0.2 and end 1 it spans 0.8.
            shadowFillDelta = shadowFillEnd - shadowFillStart;
            initialized = true;

            gameObject.SetActive(true);
        }

        void FixedUpdate()
        {
            if(!initialized)
                return;

            delay = getDelay();

            if (shadow != null && ShowReload)
            {
                // With start 0.2, span 0.8 and delay 0.25, the fill is 0.2 + 0.8 × 0.75 = 0.8.
                shadow.fillAmount = shadowFillStart + shadowFillDelta * (1f - delay);
            }

            // Holding the button fires again on every physics step where the delay is zero or
            // below. The weapon's delay, not tapping, sets the fire rate.
            if (delay <= 0f && IsPressed && Interactable)
            {
                shoot();
            }
        }   
        
        public void OnPointerDown(PointerEventData eventData)
        {
            if(!Interactable)
                return;

            isPressed = true;
            // Fires on the press itself when ready, without waiting for the next physics step.
            if (delay <= 0f)
            {
                shoot();
            }
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            isPressed = false;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            // Dragging the finger off the button stops fire, just as lifting it does.
            isPressed = false;
        }
    }
}
