/*
 * A "you killed" banner that fades in, holds for hideDelay, then fades out and deactivates itself.
 * A new Show kills any running sequence, so a kill arriving during an earlier banner replaces its
 * text and restarts the hold. Both sequences run on unscaled time and keep working while the time
 * scale is 0.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

namespace Game.UI
{
    public class KillMessage : MonoBehaviour
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Text message;
        [SerializeField] private string blank;
        [SerializeField] private float showSpeed;
        [SerializeField] private float hideSpeed;
        [SerializeField] private float hideDelay;

        private bool active;

        private Sequence showSequence;

        public void Show(string name)
        {
            if (showSequence != null)
                showSequence.Kill();

            // blank is a format string: {0} receives the localized "you killed" and {1} the
            // victim's name, and the result is uppercased.
            message.text = string.Format(blank, Localizator.s("you killed"), name).ToUpper();

            gameObject.SetActive(true);

            showSequence = DOTween.Sequence();
            // showSpeed is seconds per unit of alpha, so a banner already half visible needs half
            // the time.
            showSequence.Append(canvasGroup.DOFade(1f, (1f - canvasGroup.alpha) * showSpeed));
            showSequence.AppendInterval(hideDelay);
            showSequence.onComplete = Hide;
            showSequence.SetUpdate(true);
        }

        public void Hide()
        {
            if (showSequence != null)
                showSequence.Kill();
            
            showSequence = DOTween.Sequence();
            // Fade-out length is proportional to the current alpha.
            showSequence.Append(canvasGroup.DOFade(0f, canvasGroup.alpha * hideSpeed));
            showSequence.onComplete = () => gameObject.SetActive(false);
            showSequence.SetUpdate(true);
        }
    }
}
