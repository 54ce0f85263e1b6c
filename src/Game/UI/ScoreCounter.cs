/*
 * Shows each team's kills and a minutes:seconds countdown. Init starts the round and subscribes to
 * score changes, Update counts the time down and calls onTimeOver when it reaches zero, and
 * OnDestroy unsubscribes.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Game.UI
{
    /// <summary>
    /// Team kills from GameInfo and the round time counting down; onTimeOver fires once at zero.
    /// </summary>
    public class ScoreCounter : MonoBehaviour
    {
        /// <summary>Kill counters indexed by team id.</summary>
        [SerializeField] private Text[] teamScores;
        [SerializeField] private Text timer;

        private float timeLeft;
        private Action onTimeOver;
        private bool running;

        public void Init(float roundSeconds, Action onTimeOver)
        {
            timeLeft = roundSeconds;
            this.onTimeOver = onTimeOver;
            running = true;
            // Removing the listener before adding it keeps a repeated Init from subscribing twice.
            GameInfo.OnScoreChange.RemoveListener(OnScoreChange);
            GameInfo.OnScoreChange.AddListener(OnScoreChange);
            // The team argument is ignored, so every change redraws the counters of all teams.
            OnScoreChange(0);
            ShowTime();
        }

        private void OnScoreChange(int team)
        {
            for (int i = 0; i < teamScores.Length; i++)
            {
                int kills;
                // A team with no entry in TeamKills shows 0.
                teamScores[i].text = (GameInfo.TeamKills.TryGetValue(i, out kills) ? kills : 0).ToString();
            }
        }

        private void Update()
        {
            if (!running)
                return;
            timeLeft -= Time.deltaTime;
            if (timeLeft <= 0)
            {
                timeLeft = 0;
                // Clearing running before the callback makes later frames return early, so
                // onTimeOver is called only once.
                running = false;
            }
            ShowTime();
            if (!running && onTimeOver != null)
                onTimeOver();
        }

        private void ShowTime()
        {
            // Rounding up makes 0.2 s left show 0:01, and 75.3 s becomes 76, which shows as
            // "1:16".
            int seconds = Mathf.CeilToInt(timeLeft);
            timer.text = (seconds / 60) + ":" + (seconds % 60).ToString("00");
        }

        private void OnDestroy()
        {
            GameInfo.OnScoreChange.RemoveListener(OnScoreChange);
        }
    }
}
