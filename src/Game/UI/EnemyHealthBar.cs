/*
 * A floating health bar that follows one target on screen, showing its name, its health rounded
 * up, a fill bar, and an icon while a tank target is not visible. Init must run before Show or
 * Hide, because both fade through the cached CanvasGroup. Every show or hide kills the running
 * DOTween tween before starting its own. Show can borrow a skull image and reparent it beside the
 * bar until Hide or InstantHide sends it back.
 */
using Default.Utils;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;
using Game.Tank;

namespace Game.UI
{
    public class EnemyHealthBar : MonoBehaviour
    {
        private const float SHOW_SPEED = 1f;

        [SerializeField] private Image barBack;
        [SerializeField] private Image bar;
        [SerializeField] private NameTextField nameText;
        [SerializeField] private GameObject hideIcon;
        [SerializeField] private Text healthCount;

        private RectTransform _myTransform;
        private DestroyableObject _target;
        private TankController targetTank;
        private Image _skull;
        private RectTransform _canvasTransform;

        private CanvasGroup myCanvasGroup;

        private Tween showTween;

        public bool Active { get; private set; }

        public void Init()
        {
            _myTransform = GetComponent<RectTransform>();
            _myTransform.localScale = Vector3.one;
            _canvasTransform = GetComponentInParent<Canvas>().GetComponent<RectTransform>();
            myCanvasGroup = GetComponent<CanvasGroup>();
            // A CanvasGroup created here neither blocks raycasts nor is interactable, so the bar
            // lets clicks through.
            if (myCanvasGroup == null)
            {
                myCanvasGroup = gameObject.AddComponent<CanvasGroup>();
                myCanvasGroup.blocksRaycasts = false;
                myCanvasGroup.interactable = false;
            }
        }

        public void Show(DestroyableObject target, Image skull, Color barColor)
        {
            if (showTween != null)
                showTween.Kill();

            // Returns any skull borrowed for the previous target before a new one is taken.
            InstantHide();

            _target = target;
            Active = true;
            
            bar.color = barColor;
            nameText.TextComponent.color = barColor;
            nameText.text =  _target.Name;
            healthCount.text = Mathf.CeilToInt(target.Health).ToString();

            _skull = skull;
            if (_skull != null)
            {
                // Puts the skull under the same parent as the bar background so it moves with the
                // bar.
                _skull.transform.parent = barBack.transform.parent;
                _skull.transform.localScale = Vector3.one;
                _skull.gameObject.SetActive(true);
            }

            targetTank = target as TankController;
            hideIcon.SetActive(targetTank != null && !targetTank.IsVisible);

            gameObject.SetActive(true);
            // Fade time scales with the alpha still missing: from alpha 0.4 the fade takes 0.6
            // seconds. A bar caught mid-fade therefore finishes the fade instead of taking a full
            // second again.
            showTween = myCanvasGroup.DOFade(1f, (1f - myCanvasGroup.alpha) * SHOW_SPEED);
        }

        public void Hide()
        {
            if (showTween != null)
                showTween.Kill();

            if (_skull != null)
            {
                _skull.transform.parent = transform.parent;
                _skull.gameObject.SetActive(false);
                _skull = null;
            }
            
            Active = false;
            showTween = myCanvasGroup.DOFade(0f, myCanvasGroup.alpha * SHOW_SPEED);
            // The object is only deactivated when the fade ends. _target stays set, so Update
            // keeps moving the bar and updating the number during the fade, while Refresh stops
            // changing the fill.
            showTween.onComplete = () => gameObject.SetActive(false);
        }

        public void InstantHide()
        {
            if (showTween != null)
                showTween.Kill();

            gameObject.SetActive(false);

            if (_skull != null)
            {
                _skull.transform.parent = transform.parent;
                _skull.gameObject.SetActive(false);
                _skull = null;
            }

            Active = false;
        }

        private void Update()
        {
            if (_target != null)
            {
                // Health text is refreshed every frame, even when Active is false.
                healthCount.text = Mathf.CeilToInt(_target.Health).ToString();
                _myTransform.anchoredPosition = GetScreenPosition(_target.Center);
                Refresh();
            }
        }

        public void Refresh()
        {
            if(!Active)
                return;
            
            // The fill is taken from HealthAmount rather than Health.
            bar.fillAmount = _target.HealthAmount;
            hideIcon.SetActive(targetTank != null && !targetTank.IsVisible);
        }

        public Vector2 GetScreenPosition(Vector3 position)
        {
            var screenPosition = Camera.main.WorldToScreenPoint(position);
            // A point behind the camera has negative z. Instead of a mirrored position, the bar is
            // sent to (-100, -100).
            if (screenPosition.z < 0)
                return -100f * Vector2.one;

            // Dividing by the canvas scale turns screen pixels into canvas units: with scale 2,
            // screen point (800, 400) becomes (400, 200).
            float canvasX = screenPosition.x / _canvasTransform.localScale.x;
            float canvasY = screenPosition.y / _canvasTransform.localScale.y;
            return new Vector2(canvasX, canvasY);
        }
    }
}
