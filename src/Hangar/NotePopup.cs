/*
 * Shows one shared note popup at a screen position and dismisses it on the next key or click. Show
 * finds or creates the instance, then ShowMessage activates it, sets the pivot from Allow so the
 * chosen corner or edge sits on the target point, sizes the background to the text and scales it
 * in. Update counts down a short unscaled delay before input can close it, and Hide scales it out
 * and deactivates the object.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar {
  public class NotePopup : MonoBehaviour {
    public enum Allow {
      Center,
      LeftTop,
      RightTop,
      LeftBottom,
      RightBottom,
      LeftCenter,
      RightCenter,
      CenterTop,
      CenterBottom
    }

    [SerializeField]
    private Canvas canvas;
    [SerializeField]
    private Text message;
    [SerializeField]
    private RectTransform field;
    [SerializeField]
    private RectTransform arrow;
    [SerializeField]
    private float maxWidth;
    [SerializeField]
    private Vector3 testOffset;

    private static NotePopup instance;

    private Tween showTween;

    private bool isActive;
    private float hideDelay;

    private static void Init() {
      if (instance != null) {
        return;
      }

      instance = FindObjectOfType<NotePopup>();
      if (instance == null) {
        instance = Instantiate<NotePopup>(Resources.Load<NotePopup>("NotePopup"));
      }
    }

    public static void Show(Vector3 position, Vector3 offset, Allow allow, string message) {
      Init();
      instance.ShowMessage(position, offset, allow, message);
    }

    private void ShowMessage(Vector3 position, Vector3 offset, Allow allow, string message) {
      gameObject.SetActive(true);
      SetAllow(allow);
      // Offsets are in canvas units, so they are multiplied by scaleFactor; testOffset is added to
      // every caller's offset.
      field.position = position + (offset + testOffset) * canvas.scaleFactor;
      this.message.text = message;
      ResizeField();

      field.localScale = Vector3.zero;

      isActive = true;
      // The short grace period keeps the press that opened the popup from also closing it.
      hideDelay = 0.1f;
      if (showTween != null) {
        showTween.Kill();
      }

      showTween = field.DOScale(1, 0.15f);
    }

    private void ResizeField() {
      var width = message.preferredWidth;
      var height = message.preferredHeight;
      // Text wider than maxWidth gives the field maxWidth, otherwise the text's own width; height
      // is text height plus 60. E.g. width 500 with maxWidth 300 gives count 2 and width 300.
      var count = Mathf.CeilToInt(width / maxWidth);
      field.sizeDelta = new Vector2(count > 1 ? maxWidth : width, height + 60);
    }

    private void SetAllow(Allow allow) {
      switch (allow) {
        case Allow.Center: {
          field.pivot = new Vector2(0.5f, 0.5f);
          break;
        }
        case Allow.LeftTop: {
          field.pivot = new Vector2(0f, 1);
          break;
        }
        case Allow.RightTop: {
          field.pivot = new Vector2(1f, 1);
          break;
        }
        case Allow.LeftBottom: {
          field.pivot = new Vector2(0f, 0);
          break;
        }
        case Allow.RightBottom: {
          field.pivot = new Vector2(1, 0);
          break;
        }
        case Allow.LeftCenter: {
          field.pivot = new Vector2(0f, 0.5f);
          break;
        }
        case Allow.RightCenter: {
          field.pivot = new Vector2(1f, 0.5f);
          break;
        }
        case Allow.CenterTop: {
          field.pivot = new Vector2(0.5f, 1);
          break;
        }
        case Allow.CenterBottom: {
          field.pivot = new Vector2(0.5f, 0);
          break;
        }
      }
    }

    /// <summary>
    /// Clearing the static reference lets the next Show find or load a new popup once this one is
    /// destroyed.
    /// </summary>
    private void OnDestroy() {
      instance = null;
    }

    private void Hide() {
      isActive = false;
      if (showTween != null) {
        showTween.Kill();
      }

      showTween = field.DOScale(0, 0.15f);
      showTween.onComplete += () => {
        gameObject.SetActive(false);
      };
    }

    private void Update() {
      if (!isActive) {
        return;
      }

      hideDelay -= Time.unscaledDeltaTime;
      if (hideDelay <= 0 && Input.anyKeyDown) {
        Hide();
      }
    }
  }
}
