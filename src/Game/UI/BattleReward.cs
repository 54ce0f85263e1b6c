/*
 * Reward window used as a single instance. The static Show finds or loads it, fills an optional
 * case icon and a row of price elements, and hides the unused elements. It then pops the shown
 * items in by scaling them up from zero together. The animation ignores Time.timeScale, so it
 * plays even with time stopped. Close completes the animation and invokes the callback given to
 * Show.
 */
using Default.Utils;
using DG.Tweening;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Dordevel;

namespace Game.UI
{
    public class BattleReward : Hangar.AnimatorHolder
    {
        static BattleReward instance;

        [SerializeField]
        Image caseIcon;

        [SerializeField]
        Transform priceParent;
        /// <summary>
        /// Filled from priceParent's children the first time money is shown, then extended through
        /// GetElementOrClone.
        /// </summary>
        List<PriceElement> priceElements;

        [SerializeField]
        GameObject caseObject;

        [SerializeField]
        GameObject moneyObject;

        Action onClose;

        private static void Init()
        {
            // An instance found earlier is reused. Otherwise the scene is searched, and only if
            // that fails is the prefab loaded from Resources and initialized.
            if (instance != null) return;

            instance = FindObjectOfType<BattleReward>();
            if (instance == null)
            {
                instance = Instantiate(Resources.Load<BattleReward>("BattleReward"));
                ((Hangar.AnimatorHolder)instance).Init();
            }
        }

        public static void Show(Case @case, PlayerInfo.Price[] money, Action onClose)
        {
            Init();
            instance.ShowWindow(@case, money, onClose);
        } 

        private void ShowWindow(Case @case, PlayerInfo.Price[] money, Action onClose)
        {
            this.onClose = onClose;

            // The list of transforms to animate: the case icon first when present, then each price
            // element used.
            List<Transform> movedObjects = new List<Transform>();

            if (@case != null)
            {
                caseIcon.sprite = @case.Icon;
                movedObjects.Add(caseIcon.transform);

                caseObject.SetActive(true);
            }
            else
            {
                caseObject.SetActive(false);
            }

            if (money != null)
            {
                moneyObject.SetActive(true);

                if (priceElements == null)
                    priceElements = priceParent.GetComponentsInChildren<PriceElement>().ToList();

                int priceElementIndex = 0;
                for (int i = 0; i < money.Length; i++)
                {
                    // GetElementOrClone supplies the element for each price. For example, three
                    // prices with two cached elements still get a third element.
                    PriceElement priceElement = priceElements.GetElementOrClone(priceElementIndex++);
                    priceElement.Show(money[i]);
                    movedObjects.Add(priceElement.transform);
                }
                // Elements left over from an earlier, larger reward are hidden.
                while (priceElementIndex < priceElements.Count)
                {
                    priceElements[priceElementIndex++].gameObject.SetActive(false);
                }
            }
            else
            {
                moneyObject.SetActive(false);
            }

            base.Show();

            // The previous sequence is killed so two animations don't fight over the same scales
            // when Show is called again.
            if (showSequence != null)
                showSequence.Kill();
            showSequence = DOTween.Sequence();
            for (int i=0;i<movedObjects.Count;i++)
            {
                movedObjects[i].localScale = Vector3.zero;
                // The first tween is appended and the rest are joined, so all items grow together
                // over 0.5 s.
                if (i == 0)
                {
                    showSequence.Append(movedObjects[i].DOScale(1,0.5f));
                }
                else
                {
                    showSequence.Join(movedObjects[i].DOScale(1, 0.5f));
                }
            }
            showSequence.SetUpdate(true);
        }

        public void Close()
        {
            // Kill(true) completes the sequence first, so the items jump to full scale.
            if (showSequence != null && showSequence.IsActive())
                showSequence.Kill(true);

            // The callback from the latest Show is kept, so a repeated Close invokes it again.
            if (onClose != null)
                onClose();
        }

        Sequence showSequence;
    }
}
