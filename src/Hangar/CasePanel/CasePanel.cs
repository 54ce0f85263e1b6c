/*
 * Fills a fixed set of CaseSlot children from the player's cases and redraws whenever
 * PlayerCases.OnCasesAction fires. The listener is added once, guarded by initialized, and removed
 * in OnDestroy. Show and InstantShow both refresh after the base call.
 */
using DG.Tweening;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;
using Dordevel.UI;

namespace Hangar.CasePanel
{
    public class CasePanel : AnimatorHolder
    {
        [SerializeField] private Transform slotsParent;

        private CaseSlot[] slots;

        private bool initialized;
        
        public override void Init()
        {
            // The slots are re-read on every Init, but the listener is added only on the first
            // one.
            slots = slotsParent.GetComponentsInChildren<CaseSlot>();

            if (!initialized)
            {
                PlayerCases.OnCasesAction.AddListener(CaseChanged);
                initialized = true;
            }
            
            base.Init();
        }

        public override void Show()
        {
            base.Show();
            
            Refresh();
        }
        
        public override void InstantShow()
        {
            base.InstantShow();
            
            Refresh();
        }

        public void Refresh()
        {
            var casesSlotIndex = 0;
            // Slots are filled in order, skipping rows that are null or have no case data. For
            // cases [A, null, B], slot 0 gets A, slot 1 gets B, and the rest are empty.
            for (int i = 0; i < PlayerCases.CaseCount; i++)
            {
                var caseRow = PlayerCases.GetCase(i);
                if (caseRow == null)
                {
                    continue;
                }

                var caseData = Data.CaseList.GetCase(caseRow.CaseID);
                if (caseData == null)
                {
                    continue;
                }

                // The number of valid cases must not exceed slots.Length, or this index throws.
                slots[casesSlotIndex].Show(caseRow);
                casesSlotIndex++;
            }

            while (casesSlotIndex < slots.Length)
            {
                // Show(null) switches the remaining slots to their empty state.
                slots[casesSlotIndex++].Show(null);
            }
        }

        /// <summary>
        /// The changed case is ignored, and the whole panel is redrawn.
        /// </summary>
        private void CaseChanged(Case @case)
        {
            Refresh();
        }

        private void OnDestroy()
        {
            if (initialized)
            {
                PlayerCases.OnCasesAction.RemoveListener(CaseChanged);
            }
        }
    }
}
