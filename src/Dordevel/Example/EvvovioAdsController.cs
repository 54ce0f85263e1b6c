/*
 * Drives a test screen whose UI buttons call into the plugin returned by
 * DordevelLocator.getPlugin(): Start calls its Init, then the handlers show an interstitial,
 * toggle the banner, load a native ad into the image and text field, request a rewarded video and
 * send sample events. Results are echoed to textField and the log. The native call returns an
 * action kept in buttonAction, so RunButtonAction does nothing until LoadButton has stored a
 * non-null one.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace Dordevel.Example {
  public class EvvovioAdsController: MonoBehaviour {
    public Text textField;
    public Text buttonText;
    public Image image;

    private Action buttonAction;

    /// <summary>
    /// Static, so the banner state outlives scene loads; it starts true, so the first toggle hides
    /// the banner.
    /// </summary>
    private static bool _isBannerShown = true;

    private void Start() {
      DordevelLocator.getPlugin().Init();
    }

    public void ShowAd() {
      DordevelLocator.getPlugin().ShowInterstitial();
    }

    public void ToggleBanned() {
      _isBannerShown = !_isBannerShown;
      if (_isBannerShown) {
        DordevelLocator.getPlugin().ShowBanner();
      }
      else {
        DordevelLocator.getPlugin().HideBanner();
      }

      textField.text = "Banner: " + _isBannerShown;
    }

    public void LoadButton() {
      buttonAction = DordevelLocator.getPlugin().ShowNativeOn(image, textField);
      if (buttonAction != null) {
        Debug.Log("Loaded native!");
      }
      else {
        Debug.Log("No native :(");
      }
    }

    public void RunButtonAction() {
      buttonAction?.Invoke();
    }

    public void ShowUnity() {
      DordevelLocator.getPlugin().ShowRewardedVideoAd(
        () => {
          Debug.Log("Rewarded!");
          textField.text = "Rewarded!";
        },
        () => {
          Debug.Log("On reward closed");
        }
      );
    }

    public void SendEvent() {
      DordevelLocator.getPlugin().SendEvent("test1");
      DordevelLocator.getPlugin().SendEvent("test1", "test2");
      DordevelLocator.getPlugin().SendEvent("test1", "test2", "test3");
      DordevelLocator.getPlugin().SendEvent("test1", "test2", "test3", "test4");
      DordevelLocator.getPlugin().SendEvent("test1", "test2", "test3", "test4", "test5");
      textField.text = "Events sent";
    }

    public void LoadScene() {
      SceneManager.LoadScene("DordevelAdsTestScene2");
    }
  }
}
