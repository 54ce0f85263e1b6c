/*
 * Shows one case slot in one of three states: empty, locked with a countdown and speed-up button,
 * or ready to open. Show stores the row and looks up its case data. Refresh chooses the state by
 * comparing OpenAt with SynchronizedTime. Click routes an empty slot to a note, a locked one to
 * the CaseBoost popup with Open as its callback, and a ready one to Open. Open calls
 * PlayerCases.OpenCase and shows CaseOpen with the reward.
 */
using Default.Utils;
using Hangar.CasePanel;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;
using Dordevel.UI;
using Data;

namespace Hangar.CasePanel
{
    public class CaseSlot : MonoBehaviour
    {
        [SerializeField] private Image icon;
        [SerializeField] private Timer timer;
        [SerializeField] private GameObject openText;
        [SerializeField] private GameObject speedUpButton;
        [SerializeField] private GameObject bottomShadow;
        [SerializeField] private GameObject emptyMessage;

        private PlayerCases.CaseRow caseRow;
        private Case @case;
        
        public void Show(PlayerCases.CaseRow caseRow)
        {
            this.caseRow = caseRow;
            // A null row, or a CaseID with no data, leads to the empty state.
            @case = caseRow == null ? null : CaseList.GetCase(caseRow.CaseID);
            
            Refresh();
        }

        public void Refresh()
        {
            if (@case == null)
            {
                bottomShadow.SetActive(false);
                speedUpButton.SetActive(false);
                timer.Hide();
                openText.SetActive(false);
                icon.gameObject.SetActive(false);
                emptyMessage.SetActive(true);

                return;
            }

            emptyMessage.SetActive(false);
            bottomShadow.SetActive(true);

            icon.sprite = @case.Icon;
            icon.gameObject.SetActive(true);
            
            // Only time strictly greater than zero counts as locked. Exactly zero already shows
            // the case as ready.
            if ((caseRow.OpenAt - SynchronizedTime.Time).TotalSeconds > 0)
            {
                // Refresh is the timer's end callback, so the slot switches to the ready state
                // when the countdown ends.
                timer.Show(caseRow.OpenAt, Refresh);
                openText.SetActive(false);
                speedUpButton.SetActive(true);
            }
            else
            {
                timer.Hide();
                openText.SetActive(true);
                speedUpButton.SetActive(false);
            }
        }

        public void Click()
        {
            if (@case == null)
            {
                NotePopup.Show(
                    transform.position, 
                    new Vector3(140, 0, 0), 
                    NotePopup.Allow.LeftCenter, 
                    "empty_slot_note".s().ToUpper());

                return;
            }

            if ((caseRow.OpenAt - SynchronizedTime.Time).TotalSeconds > 0)
            {
                SpeedUp();
            }
            else
            {
                Open(caseRow);
            }
        }

        private void SpeedUp()
        {
            if (@case == null)
            {
                return;
            }

            if ((caseRow.OpenAt - SynchronizedTime.Time).TotalSeconds <= 0)
            {
                return;
            }

            // The argument order matches CaseBoost.Show: row first, then callback. The cast turns
            // the method group into a delegate that can sit in object[].
            ScreenController.Show<CaseBoost>(new object[] { caseRow, (System.Action<PlayerCases.CaseRow>)Open});
        }

        private void Open(PlayerCases.CaseRow row)
        {
            if (row == null)
            {
                return;
            }

            // The ready check is repeated because CaseBoost can call this as its callback.
            if ((row.OpenAt - SynchronizedTime.Time).TotalSeconds > 0)
            {
                return;
            }

            var caseData = CaseList.GetCase(row.CaseID);
            // OpenCase runs first, and its returned reward is what CaseOpen displays.
            ScreenController.Show<CaseOpen>(new object[] { PlayerCases.OpenCase(row), caseData });
        }
    }
}
