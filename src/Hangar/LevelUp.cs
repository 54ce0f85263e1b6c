/*
 * Shows a level-up window that awards a case when the player's level has changed since the last
 * check. Show compares the PlayerInfo level with the static lastLevel; on the first call or with
 * no change it only records the level and runs onClose at once. Otherwise one instance is found in
 * the scene or created from the LevelUp resource, the case from Data.CaseList.GetCase(1) is added
 * and opened instantly, and the level number and case icon scale in one after another. Close
 * finishes the animation, opens CaseOpen with the reward and case, then calls onClose and hides.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using Hangar.CasePanel;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;
using static PlayerInfo.PlayerCases;

namespace Hangar {
  public class LevelUp : AnimatorHolder {
    [SerializeField]
    private Image caseIcon;
    [SerializeField]
    private Transform levelTransform;
    [SerializeField]
    private Text levelText;

    private static LevelUp instance;

    private static int lastLevel;

    private Action onClose;

    private Sequence showSequence;

    private Case @case;
    private CaseReward reward;

    private static void Init() {
      if (instance != null) {
        return;
      }

      instance = FindObjectOfType<LevelUp>();
      if (instance == null) {
        instance = Instantiate(Resources.Load<LevelUp>("LevelUp"));
        ((AnimatorHolder) instance).Init();
        instance.InstantHide();
      }
    }

    public static void Show(Action onClose) {
      // A lastLevel of 0 means no level has been seen yet, so the first call only primes it.
      if (lastLevel == 0 || lastLevel == PlayerInfo.PlayerLevel.Level) {
        lastLevel = PlayerInfo.PlayerLevel.Level;
        onClose?.Invoke();
        return;
      }

      Init();
      instance.ShowWindow(onClose);
    }

    private void ShowWindow(Action onClose) {
      this.onClose = onClose;
      var list = new List<Transform>();
      levelText.text = PlayerInfo.PlayerLevel.Level.ToString();
      list.Add(levelTransform);

      @case = Data.CaseList.GetCase(1);
      caseIcon.sprite = @case.Icon;
      list.Add(caseIcon.transform);

      PlayerInfo.PlayerCases.AddCase(@case);
      reward = PlayerInfo.PlayerCases.OpenInstantCase(@case);

      lastLevel = PlayerInfo.PlayerLevel.Level;
      Show();
      showSequence?.Kill();

      showSequence = DOTween.Sequence();
      showSequence.AppendInterval(0.3f);
      for (int i = 0; i < list.Count; i++) {
        list[i].localScale = Vector3.zero;
        showSequence.Append(list[i].DOScale(1, 0.5f));
      }

      showSequence.SetUpdate(isIndependentUpdate: true);
    }

    private void ShowAnimation() {
      showSequence?.Play();
    }

    public void Close() {
      if (showSequence != null && showSequence.IsActive()) {
        showSequence.Kill(true);
      }

      ScreenController.Show<CaseOpen>(new object[] {reward, @case});
      onClose?.Invoke();
      Hide();
    }
  }
}
