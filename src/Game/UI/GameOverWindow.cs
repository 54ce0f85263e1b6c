/*
 * The end-of-battle screen. Show decides the result from team kill counts and fills one result row
 * per tank on each team's side. It fades in while slowing the game clock to a stop, then credits
 * money, experience and, on a win, a case. Show also records statistics and analytics and shows an
 * ad. Hangar later presents the rewards already credited before loading the hangar scene. The
 * reward fields set in Show are what Hangar reads, so Show must run first.
 */
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Dordevel;
using UnityEngine;
using UnityEngine.UI;
using Default;
using Default.Utils;
using Hangar;
using Game.UI;

namespace Game.UI
{
    public class GameOverWindow : AnimatorHolder
    {
        [SerializeField] private CanvasGroup canvasGroup;
        [SerializeField] private Transform leftTeam;
        [SerializeField] private Transform rightTeam;
        [SerializeField] private GameObject winTitle;
        [SerializeField] private GameObject loseTitle;

        private List<PlayerResultRow> leftTeamRows;
        private List<PlayerResultRow> rightTeamRows;

        private Sequence showSequence;

        private int moneyReward;
        private int expReward;
        private Case caseReward;

        private static int adCounter = 0;

        public override void Init()
        {
            if (canvasGroup == null)
                canvasGroup = GetComponent<CanvasGroup>();
            // Rows are collected again on every Show, because Show calls Init first.
            leftTeamRows = leftTeam.GetComponentsInChildren<PlayerResultRow>().ToList();
            rightTeamRows = rightTeam.GetComponentsInChildren<PlayerResultRow>().ToList();
            base.Init();
        }

        public override void Show()
        {
            Init();
            base.Show();

            int playerTeam = GameInfo.PlayerTank.TankController.Team;
            int enemyTeam = playerTeam == (int)Team.Blue ? (int)Team.Red : (int)Team.Blue;
            // Requires strictly more kills. A tie shows the lose title and grants only kill and
            // damage rewards, while SendAnalitics records it as "draw".
            bool winner = GameInfo.TeamKills[playerTeam] > GameInfo.TeamKills[enemyTeam];
            winTitle.gameObject.SetActive(winner);
            loseTitle.gameObject.SetActive(!winner);

            int leftTeamIndex = 0;
            int rightTeamIndex = 0;

            for (int i = 0; i < GameInfo.Tanks.Count; i++)
            {
                bool leftSide = GameInfo.Tanks[i].TankController.Team == (int)Team.Blue;
                List<PlayerResultRow> list = leftSide ? leftTeamRows : rightTeamRows;
                // Separate counters fill each side in tank order. Blue tanks go to the left list
                // and every other team to the right list.
                PlayerResultRow row = list.GetElementOrClone(leftSide ? leftTeamIndex++ : rightTeamIndex++);
                row.Show(GameInfo.Tanks[i]);
            }

            if (showSequence != null)
                showSequence.Kill();

            canvasGroup.alpha = 0f;
            gameObject.SetActive(true);

            showSequence = DOTween.Sequence();
            showSequence.Append(canvasGroup.DOFade(1f, 1f));

            // Drives Time.timeScale from 1 to 0 over one second. SetUpdate(true) runs the sequence
            // on unscaled time; otherwise it would stall as the time scale reached 0.
            showSequence.Join(DOVirtual.Float(1f, 0f, 1f, val => Time.timeScale = val));
            showSequence.SetUpdate(true);

            // Money is 40 for a win, plus 5 per kill, plus damage done divided by 20 and
            // truncated. A win with 3 kills and 450 damage gives 40 + 15 + 22 = 77.
            moneyReward = winner ? 40 : 0;
            moneyReward += GameInfo.Kills[GameInfo.PlayerTank.TankController] * 5;
            moneyReward += (int)(GameInfo.DamageDone[GameInfo.PlayerTank.TankController] / 20);
            PlayerInfo.Money.Add(PlayerInfo.Money.Param.Money, moneyReward);

            // Experience is 50 for a win, plus damage done / 20, plus damage taken / 40, each
            // truncated. A win with 450 damage done and 300 taken gives 50 + 22 + 7 = 79.
            expReward = winner ? 50 : 0;
            expReward += (int)(GameInfo.DamageDone[GameInfo.PlayerTank.TankController] / 20);
            expReward += (int)(GameInfo.DamageTaken[GameInfo.PlayerTank.TankController] / 40);
            PlayerInfo.Money.Add(PlayerInfo.Money.Param.Experience, expReward);

            if (winner)
            {
                // A win always awards the case at index 0 of the case list.
                caseReward = Data.CaseList.GetCase(0);
                PlayerInfo.PlayerCases.AddCase(caseReward);
            }
            else
            {
                caseReward = null;
            }

            SendAnalitics(moneyReward, expReward);

            ShowAd();
        }

        private void ShowAd()
        {
            // The counter is static, so the pattern spans every game-over in the session. Shows 0
            // and 1 get an interstitial, show 2 a rewarded video, then the pattern repeats.
            if(adCounter % 3 != 2)
                DordevelLocator.getPlugin().ShowInterstitial();
            else
                DordevelLocator.getPlugin().ShowRewardedVideoAd(null, null);

            adCounter++;
        }

        public void Hangar()
        {
            // Rewards were already credited in Show. This list only feeds the reward display, and
            // zero amounts are left out.
            List<PlayerInfo.Price> rewards = new List<PlayerInfo.Price>();
            if (moneyReward > 0)
                rewards.Add(new PlayerInfo.Price { Type = PlayerInfo.Money.Param.Money, Value = moneyReward });
            if (expReward > 0)
                rewards.Add(new PlayerInfo.Price { Type = PlayerInfo.Money.Param.Experience, Value = expReward });

            if (caseReward != null || rewards.Count > 0)
                BattleReward.Show(caseReward, rewards.ToArray(), () => LoadLevel.Show("Hangar"));
            else
                LoadLevel.Show("Hangar");
        }

        private void SendAnalitics(int money, int exp)
        {
            // Updates persistent player statistics and builds one "battle_over" event for
            // Amplitude.
            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.GameOver, 1);

            Dictionary<string, object> eventProperties = new Dictionary<string, object>();
            DestroyableObject player = GameInfo.PlayerTank.TankController;
            var blueTeam = (int)Team.Blue;
            var redTeam = (int)Team.Red;
            int team = player.Team;
            int otherTeam = team == blueTeam ? redTeam : blueTeam;
            // Unlike Show, an equal score is reported as "draw", and GameWon is only counted on a
            // strict win.
            string result = "draw";
            if (GameInfo.TeamKills[team] > GameInfo.TeamKills[otherTeam])
            {
                result = "won";
                PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.GameWon, 1);
            }
            else if (GameInfo.TeamKills[team] < GameInfo.TeamKills[otherTeam])
                result = "lose";

            eventProperties.Add("state", result);

            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Kill, GameInfo.Kills[player]);
            eventProperties.Add("kill", GameInfo.Kills[player]);

            // The statistic truncates damage to an int, while the event carries the raw value.
            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Damage, (int)GameInfo.DamageDone[player]);
            eventProperties.Add("damage", GameInfo.DamageDone[player]);

            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Death, GameInfo.Deaths[player]);
            eventProperties.Add("death", GameInfo.Deaths[player]);

            eventProperties.Add("team_score", GameInfo.TeamKills[team]);
            eventProperties.Add("enemy_score", GameInfo.TeamKills[otherTeam]);
            eventProperties.Add("money", money);
            eventProperties.Add("exp", exp);

            eventProperties.Add("damage_taken", GameInfo.DamageTaken[player]);
            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Shots, GameInfo.Shots[player]);
            eventProperties.Add("shots", GameInfo.Shots[player]);
            PlayerInfo.PlayerStatistics.Add(PlayerInfo.PlayerStatistics.ParamType.Hits, GameInfo.Hits[player]);
            eventProperties.Add("hits", GameInfo.Hits[player]);

            // The click and selection counters are static fields on PlayerTargetting, reset by its
            // Init.
            eventProperties.Add("target_click", PlayerTargetting.clicks);
            eventProperties.Add("target_select", PlayerTargetting.targetSelected);

            Amplitude.Instance.logEvent("battle_over", eventProperties);
        }
    }
}
