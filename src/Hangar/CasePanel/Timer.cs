/*
 * Counts down to an end time as hours, minutes and seconds, recomputed every frame in Update from
 * SynchronizedTime. The separators blink through a looping DOTween delayed call. The end callback
 * fires at most once per Show, once the time left is negative.
 */
using System;
using DG.Tweening;
using Dordevel;
using Default.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CasePanel
{
    public class Timer : MonoBehaviour
    {
        private const float seporatorInterval = 0.5f;

        [SerializeField] private Text hours;
        [SerializeField] private Text minutes;
        [SerializeField] private Text seconds;

        [SerializeField] private GameObject[] seporators;

        private DateTime endTime;
        private Action onTimerEnd;
        private Tween seporatorAnimation;
        private bool seporatorActive = true;
        private bool timerEnded = false;

        public void Show(DateTime endTime, Action onTimerEnd)
        {
            this.endTime = endTime;
            this.onTimerEnd = onTimerEnd;

            // The old loop is killed before a new one starts, so two loops never toggle the
            // separators against each other.
            seporatorAnimation?.Kill();
            
            // The flag is reset so the callback can fire again for the new end time.
            timerEnded = false;
            Refresh();
            
            gameObject.SetActive(true);
            
            // ignoreTimeScale is true and SetLoops(-1) repeats forever, so the separators toggle
            // every 0.5 s even when Time.timeScale is changed.
            seporatorAnimation = DOVirtual.DelayedCall(seporatorInterval, SeporatorAction, true).SetLoops(-1);
        }

        public void Hide()
        {
            // Show starts the blink loop again.
            seporatorAnimation?.Kill();
            gameObject.SetActive(false);
        }

        public void Refresh()
        {
            var timeLeft = endTime - SynchronizedTime.Time;
            if (timeLeft.TotalSeconds < 0)
            {
                // Once time has passed, every field reads "00".
                hours.text = minutes.text = seconds.text = "00";
                
                if (!timerEnded)
                {
                    onTimerEnd?.Invoke();
                    timerEnded = true;
                }
                
                return;
            }

            // Hours use TotalHours, so they are not capped at 24. For example, 26 h 5 min 9 s
            // shows "26", "05", "09".
            hours.text = ((int)timeLeft.TotalHours).ToString("00");
            minutes.text = timeLeft.Minutes.ToString("00");
            seconds.text = timeLeft.Seconds.ToString("00");
        }

        private void Update()
        {
            Refresh();
        }

        private void OnDestroy()
        {
            // Stops the looping tween so it does not keep toggling separators after this object is
            // destroyed.
            seporatorAnimation?.Kill();
        }

        private void SeporatorAction()
        {
            seporatorActive = !seporatorActive;
            
            for (int i = 0; i < seporators.Length; i++)
            {
                seporators[i].SetActive(seporatorActive);
            }
        }
    }
}
