/*
 * Sets up the hangar scene. Awake initializes saves, synced time and player data so they are ready
 * when Start builds the tank from the equipped cards. Start, run by Unity as a coroutine, sets up
 * the camera, places the tank, shows the money bar and hides the loading screen one frame later.
 * OnDestroy saves prefs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Dordevel;
using Dordevel.UI;
using PlayerInfo;
using Default.Utils;
using Default;

namespace Hangar
{
    public class HangarInitializer : MonoBehaviour
    {
        [SerializeField] private HangarCamera camera;
        [SerializeField] private Transform tankPlace;

        [SerializeField]
        private TestButtons testButtons;

        private void Awake()
        {
            SavePrefs.Init();
            SynchronizedTime.Init();
            PlayerInfoInitializer.Init();
        }

        IEnumerator Start()
        {
            LevelUp.Show(null);
            
            camera.Init();
            HangarInfo.Camera = camera;
            var tank = HangarTank.Create(PlayerCards.Equipped);
            tank.transform.SetParent(tankPlace);
            tank.transform.localPosition = Vector3.zero;
            tank.transform.localEulerAngles = Vector3.zero;
            HangarInfo.Tank = tank;
            
            
            ScreenController.Show<MoneyBar>();
            // timeScale is global and persists across scene loads, so it is reset to normal speed
            // here.
            Time.timeScale = 1;

            testButtons.Init();
            // Waiting one frame lets the hangar render once before the loading screen is hidden.
            yield return null;
            LoadLevel.Hide();
        }

        private void OnDestroy()
        {
            SavePrefs.Save();
        }

        /// <summary>
        /// Being static, it survives scene reloads, so the session counter grows at most once per
        /// app run however often the hangar loads.
        /// </summary>
        private static bool sessionStarted = false;

        private void SetAmplitudeUserProperties()
        {
            if (!sessionStarted)
            {
                PlayerStatistics.Add(PlayerStatistics.ParamType.Session, 1);
                sessionStarted = true;
            }
            // Sends a snapshot of the player's progress, stats, card count and currencies as
            // Amplitude user properties.
            var properties = new Dictionary<string, object>();
            properties.Add("session", PlayerStatistics.Get(PlayerStatistics.ParamType.Session));
            properties.Add("level", PlayerLevel.Level);
            properties.Add("game_start", PlayerStatistics.Get(PlayerStatistics.ParamType.GameStart));
            properties.Add("game_over", PlayerStatistics.Get(PlayerStatistics.ParamType.GameOver));
            properties.Add("game_won", PlayerStatistics.Get(PlayerStatistics.ParamType.GameWon));
            properties.Add("cards", PlayerCards.Cards.Count);
            properties.Add("cases_open", PlayerStatistics.Get(PlayerStatistics.ParamType.CasesOpen));
            properties.Add("money", Money.Get(Money.Param.Money));
            properties.Add("crystals", Money.Get(Money.Param.PremiumMoney));
            properties.Add("kill", PlayerStatistics.Get(PlayerStatistics.ParamType.Kill));
            properties.Add("death", PlayerStatistics.Get(PlayerStatistics.ParamType.Death));
            properties.Add("power", PlayerCards.Power);
            Amplitude.Instance.setUserProperties(properties);
        }
    }
}
