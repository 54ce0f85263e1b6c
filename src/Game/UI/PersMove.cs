/*
 * An on-screen virtual stick. Pointer or drag input is turned into Direction, a vector of length
 * at most 1, and the knob image follows it. Awake must run before Init, because Init measures the
 * panel and raises OnStateChanged. Releasing the pointer or ending a drag always recentres the
 * stick and zeroes Direction, even when it is not interactable.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Default.Utils;

namespace Game.UI
{
    public class PersMove : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerDownHandler,
        IPointerUpHandler
    {
        public Vector2 Direction;
        public float SizeCoef = 1f;
        public bool UseKeyboard;

        [SerializeField] private RectTransform pointObject;

        public Event<bool> OnStateChanged;

        private bool moving;
        private Vector2 pointStartPos;
        private float maxDelta;

        private RectTransform baseRectTransform;

        private Color showColor;
        private Color hideColor;

        private Image image;
        private Image pointImage;

        private bool interactable;

        public bool Interactable
        {
            get { return interactable; }
            // Turning interaction off recentres the stick at once, so a held direction cannot stay
            // stuck.
            set
            {
                interactable = value;
                if (!value)
                {
                    Reset();
                }
            }
        }

        public bool IsUse => moving;

        private void Awake()
        {
            baseRectTransform = GetComponent<RectTransform>();
            image = GetComponent<Image>();
            pointImage = pointObject.GetComponent<Image>();
            showColor = image.color;
            hideColor = image.color;
            hideColor.a *= 0.6f;
            // Created here, so subscribers must attach after Awake and before Init, which raises
            // it.
            OnStateChanged = new Event<bool>();
            interactable = true;
        }

        public void Init(bool rightSide)
        {
            // Pivot and anchors move to the bottom-right or bottom-left corner. On the right side
            // the x offset is negated to keep the same margin from that edge.
            baseRectTransform.pivot = new Vector2(rightSide ? 1 : 0, 0);
            baseRectTransform.anchorMin = new Vector2(rightSide ? 1 : 0, 0);
            baseRectTransform.anchorMax = new Vector2(rightSide ? 1 : 0, 0);
            baseRectTransform.anchoredPosition =
                new Vector2(baseRectTransform.anchoredPosition.x * (rightSide ? -1 : 1), baseRectTransform.anchoredPosition.y);


            pointObject.localPosition = baseRectTransform.rect.center;
            pointStartPos = pointObject.localPosition;
            // Knob travel radius: 90% of half the panel height, times SizeCoef. A 200-unit-high
            // panel with SizeCoef 1 gives 90.
            maxDelta = baseRectTransform.rect.height / 2 * 0.9f * SizeCoef;

            Show();
        }

        void Show()
        {
            OnStateChanged.Invoke(true);
        }

        public void Hide()
        {
            OnStateChanged.Invoke(false);
        }

        public void Reset()
        {
            moving = false;
            Direction = Vector3.zero;
            pointObject.localPosition = pointStartPos;
        }

        public void OnBeginDrag(PointerEventData eventData)
        {
            if(!interactable)
                return;

            moving = true;
            RefreshPosition(eventData.position);
        }

        public void OnDrag(PointerEventData eventData)
        {
            if (!interactable)
                return;

            RefreshPosition(eventData.position);
        }

        public void OnEndDrag(PointerEventData eventData)
        {
            moving = false;
            Direction = Vector3.zero;
            pointObject.localPosition = pointStartPos;
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            if(!interactable)
                return;

            moving = true;
            RefreshPosition(eventData.position);
        }

        private void Update()
        {
        }

        public void OnPointerUp(PointerEventData eventData)
        {
            moving = false;
            Direction = Vector3.zero;
            pointObject.localPosition = pointStartPos;
        }

        private void RefreshPosition(Vector3 newPosition)
        {
            Vector2 localPoint;
            // A null camera is what Unity expects for a Screen Space - Overlay canvas.
            RectTransformUtility.ScreenPointToLocalPointInRectangle(baseRectTransform, newPosition, null,
                out localPoint);

            // Direction is the offset from the centre in travel radii, then clamped to length 1.
            // With a radius of 90, a touch 180 units right gives (2, 0), clamped to (1, 0), and
            // the knob stops at the rim.
            Direction = (localPoint - pointStartPos)/maxDelta;
            float mag = Direction.magnitude;
            if (mag > 1f)
            {
                Direction.x /= mag;
                Direction.y /= mag;
            }

            RefreshPointer();
        }

        private void RefreshPointer()
        {
            // Turns Direction back into a knob position. The knob can never leave the travel
            // circle, even when the finger does.
            pointObject.localPosition = Direction * maxDelta + pointStartPos;
        }
    }
}
