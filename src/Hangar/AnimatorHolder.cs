using DG.Tweening;
using UnityEngine;

namespace Hangar {
  /// <summary>
  /// Base of windows that show and hide themselves; the optional window transform scales in and
  /// out on unscaled time, so it also works while the game is paused.
  /// </summary>
  public class AnimatorHolder : MonoBehaviour {
    [SerializeField]
    private Transform window;
    [SerializeField]
    private float duration = 0.2f;

    private Tween tween;

    /// <summary>
    /// Safe to call again: it only stops a running animation and resets the window scale.
    /// </summary>
    public virtual void Init() {
      Stop();
    }

    public virtual void Show() {
      Stop();
      gameObject.SetActive(true);
      if (window != null) {
        window.localScale = Vector3.zero;
        tween = window.DOScale(1, duration).SetUpdate(true);
      }
    }

    public virtual void InstantShow() {
      Stop();
      gameObject.SetActive(true);
    }

    /// <summary>
    /// The object is switched off when the scale-out ends, at once when there is no window.
    /// </summary>
    public virtual void Hide() {
      Stop();
      if (window == null || !gameObject.activeInHierarchy) {
        gameObject.SetActive(false);
        return;
      }

      tween = window.DOScale(0, duration).SetUpdate(true);
      tween.onComplete += () => gameObject.SetActive(false);
    }

    public virtual void InstantHide() {
      Stop();
      gameObject.SetActive(false);
    }

    private void Stop() {
      tween?.Kill();
      tween = null;
      if (window != null) {
        window.localScale = Vector3.one;
      }
    }
  }
}
