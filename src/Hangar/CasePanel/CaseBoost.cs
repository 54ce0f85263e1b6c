/*
 * Popup for speeding up a case that is still locked. Show takes the CaseRow and an open callback,
 * and hides at once when args is null. Refresh shows the title, icon, countdown and a
 * premium-currency price based on the time left. MoneyBoost pays that price and sets the open time
 * to now. AdBoost plays a rewarded video whose success moves the open time back one hour. After
 * either boost, PlayerCases.CaseBoost is told. If the case is now ready, the popup closes and the
 * callback runs (CaseSlot passes its Open).
 */
using System;
using System.Collections.Generic;
using Default.Utils;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using static Data.CaseList;

namespace Hangar.CasePanel
{
    public class CaseBoost : AbstractPopup
    {
        /// <summary>
        /// The price per second left, rounded up: 3600 s costs 3600/720 = 5, and 3601 s costs 6.
        /// </summary>
        private const float boostPriceCoef = 1f / 720f;
        
        [SerializeField] private Text title;
        [SerializeField] private Image icon;
        [SerializeField] private Timer caseTimer;
        [SerializeField] private Button moneyBoost;
        [SerializeField] private Button adBoost;
        [SerializeField] private PriceElement moneyBoostPrice;
        
        private PlayerCases.CaseRow @case;
        private Action<PlayerCases.CaseRow> onOpen;

        public override void Show(object[] args = null)
        {
            if (args == null)
            {
                InstantHide();
                return;
            }

            if (args.Length > 0)
            {
                // The `as` casts leave null for wrong types. Refresh then returns early, and
                // onOpen is invoked with `?.`.
                @case = args[0] as PlayerCases.CaseRow;
            }

            if (args.Length > 1)
            {
                onOpen = args[1] as Action<PlayerCases.CaseRow>;
            }

            base.Show(args);
            
            Refresh();
        }

        private void Refresh()
        {
            if (@case == null) return;
            var caseData = GetCase(@case.CaseID);
            title.text = caseData.Name.s();
            icon.sprite = caseData.Icon;
            
            // No end callback is passed, so when the countdown reaches zero the timer shows 00
            // while the buttons keep their state until the next Refresh.
            caseTimer.Show(@case.OpenAt, null);

            var timeLeft = @case.OpenAt - SynchronizedTime.Time;
            // A case that is already openable gets both boost buttons disabled.
            if (timeLeft.TotalSeconds < 0)
            {
                moneyBoost.interactable = false;
                adBoost.interactable = false;
                return;
            }
            
            var moneyPrice = Mathf.CeilToInt((float)timeLeft.TotalSeconds * boostPriceCoef);

            moneyBoostPrice.Show(moneyPrice);
            moneyBoost.interactable = true;
            adBoost.interactable = true;

            adBoost.gameObject.SetActive(true);
        }

        public void MoneyBoost()
        {
            Amplitude.Instance.logEvent("case_boost_click", new Dictionary<string, object>() { { "from", "crystal" } });
            
            // The time and price are recomputed at click time, because the price shown by Refresh
            // may be older.
            var timeLeft = @case.OpenAt - SynchronizedTime.Time;
            if (timeLeft.TotalSeconds < 0)
            {
                return;
            }
            
            var moneyPrice = Mathf.CeilToInt((float)timeLeft.TotalSeconds * boostPriceCoef);

            if (!Money.Check(Money.Param.PremiumMoney, moneyPrice))
            {
                NotePopup.Show(
                    moneyBoost.transform.position, 
                    new Vector3(160, 60, 0), 
                    NotePopup.Allow.RightBottom, 
                    "no_crystal".s().ToUpper());
                
                return;
            }

            Money.Add(Money.Param.PremiumMoney, -moneyPrice);
            // Setting OpenAt to now makes the case openable immediately, since CaseSlot treats
            // zero or less remaining as ready.
            @case.OpenAt = SynchronizedTime.Time;
            
            Refresh();

            PlayerCases.CaseBoost(@case);
            
            Amplitude.Instance.logEvent("case_boost", new Dictionary<string, object>()
            {
                { "from", "crystal" },
                { "id", @case.CaseID },
                { "time_left", (int)timeLeft.TotalMinutes },
                { "case_count", PlayerCases.CaseCount },
            });

            // The popup closes before onOpen runs, so the CaseOpen popup shown by the callback is
            // not covered.
            OnBackPressed();
            onOpen?.Invoke(@case);
        }
        
        public void AdBoost()
        {
            Amplitude.Instance.logEvent("case_boost_click", new Dictionary<string, object>() { { "from", "ads" } });
            
            // The ad is shown only when a rewarded video is loaded. OnAdShowSuccess runs as its
            // success callback.
            if (DordevelLocator.getPlugin().IsRewardedVideoLoaded)
            {
                DordevelLocator.getPlugin().ShowRewardedVideoAd(OnAdShowSuccess);
            }
            else
            {
                NotePopup.Show(
                    adBoost.transform.position, 
                    new Vector3(-160, 60, 0), 
                    NotePopup.Allow.LeftBottom, 
                    "ads_not_ready".s().ToUpper());
            }
        }

        private void OnAdShowSuccess()
        {
            // The open time moves one hour earlier. With 90 min left, 30 remain and the popup
            // stays open. With 40 min left, the result is -20 min, so the case opens.
            @case.OpenAt = @case.OpenAt.AddHours(-1);
            var timeLeft = @case.OpenAt - SynchronizedTime.Time;

            Refresh();

            PlayerCases.CaseBoost(@case);
            
            Amplitude.Instance.logEvent("case_boost", new Dictionary<string, object>()
            {
                { "from", "ads" },
                { "id", @case.CaseID },
                { "time_left", (int)timeLeft.TotalMinutes },
                { "case_count", PlayerCases.CaseCount },
            });

            // This uses the time left after the hour was subtracted.
            if (timeLeft.TotalSeconds < 0)
            {
                OnBackPressed();
                onOpen?.Invoke(@case);
            }
        }
    }
}
