/*
 * A death banner faded in and out through a CanvasGroup. The fade duration is scaled by the
 * remaining alpha distance, so a fade that was interrupted continues at the same speed.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

namespace Game.UI
{
	/// <summary>
	/// Show when player die.
	/// </summary>
	public class DeathMessage : MonoBehaviour
	{
		[SerializeField]
		private CanvasGroup canvasGroup;

        [SerializeField]
        private Text message;

        [SerializeField]
        string blank;

		bool active;

		Tween showTween;

		static float showSpeed = 0.7f;

		public void Show(string name)
		{
			if (showTween != null)
				showTween.Kill();
			// With no killer name, the generic localized text is shown. Otherwise blank is the
			// format string, with the localized label as argument 0 and the name as argument 1.
			if (string.IsNullOrEmpty(name))
			{
				message.text = Dordevel.Localizator.s("you died", SystemLanguage.Unknown).ToUpper();
			}
			else
			{
				message.text = string.Format(blank, Dordevel.Localizator.s("killed by", SystemLanguage.Unknown), name).ToUpper();
			}
			gameObject.SetActive(true);
			// For example, starting from alpha 0.4, the fade-in takes (1 − 0.4) × 0.7 = 0.42 s.
			showTween = canvasGroup.DOFade(1f, (1f - canvasGroup.alpha) * showSpeed);
		}

		public void Hide()
		{
			if (showTween != null)
				showTween.Kill();
			showTween = canvasGroup.DOFade(0f, canvasGroup.alpha * showSpeed);
			// The object deactivates only when the fade ends. Show kills this tween, so a quick
			// re-show stays visible.
			showTween.onComplete = () => gameObject.SetActive(false);
		}
	}
}
