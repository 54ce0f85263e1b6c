/*
 * Player header panel that fills level, nickname and experience text and bar from PlayerInfo right
 * before the base AnimatorHolder shows it, animated or instant.
 */
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

namespace Hangar {
  public class PlayerBar : AnimatorHolder {
    [SerializeField]
    private Text levelText;
    [SerializeField]
    private Text nickname;
    [SerializeField]
    private Text experienceText;
    [SerializeField]
    private Image experienceBar;

    private void Refresh() {
      levelText.text = PlayerInfo.PlayerLevel.Level.ToString();
      nickname.text = PlayerInfo.PlayerStatistics.Name;
      experienceText.text = PlayerInfo.PlayerLevel.CurrentExp + "/" + PlayerInfo.PlayerLevel.ExpToLevel;
      // The float cast avoids integer division; 30 of 120 exp gives a 0.25 fill.
      experienceBar.fillAmount = (float) PlayerInfo.PlayerLevel.CurrentExp / PlayerInfo.PlayerLevel.ExpToLevel;
    }

    public override void Show() {
      Refresh();
      base.Show();
    }

    public override void InstantShow() {
      Refresh();
      base.InstantShow();
    }
  }
}
