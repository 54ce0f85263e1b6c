/*
 * Shows the rewards of an opened case: a CaseReward and the Case data passed to Show. Refresh lays
 * out one RewardCard per reward card and one PriceElement per money entry, hides the spare
 * elements, and marks duplicates while totalling their sell price. It then builds a DOTween
 * sequence that scales each item in from zero, one after another. SellDuplicates sells those cards
 * and shrinks their views. Both share showSequence, which SkipAnimation and Hide finish instantly.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using Default.Utils;
using PlayerInfo;
using UnityEngine;
using UnityEngine.UI;

namespace Hangar.CasePanel
{
    public class CaseOpen : Dordevel.UI.AbstractPopup
    {
        [SerializeField] private Transform cardParent;
        [SerializeField] private Transform moneyParent;
        [SerializeField] private Image caseIcon;

        [SerializeField] private GameObject sellButton;
        [SerializeField] private Text sellValueText;

        [SerializeField] private GameObject skipAnimationButton;

        private PlayerCases.CaseReward reward;
        private Case caseInfo;
        private List<PriceElement> moneyElements;
        private List<RewardCard> cardObjects;
        private float sellValue;

        private List<Card> duplicates;

        private Sequence showSequence;

        public override void Init()
        {
            // Elements are cached once. Without includeInactive, only children active at this
            // point are found.
            moneyElements = moneyParent.GetComponentsInChildren<PriceElement>().ToList();
            cardObjects = cardParent.GetComponentsInChildren<RewardCard>().ToList();
            duplicates = new List<Card>();
            
            base.Init();

            // The popup starts hidden until Show is called with arguments.
            InstantHide();
        }

        public override void Show(object[] args = null)
        {
            if (args == null)
            {
                InstantHide();
                return;
            }

            if (args.Length > 0)
            {
                reward = args[0] as PlayerCases.CaseReward;
            }

            if (args.Length > 1)
            {
                caseInfo = args[1] as Case;
            }

            base.Show(args);

            Refresh();
        }

        private void Refresh()
        {
            caseIcon.sprite = caseInfo.IconOpen;

            var animTransforms = new List<Transform>();

            // The duplicate list and total are reset on every Refresh, so they reflect only the
            // current reward.
            duplicates.Clear();
            sellValue = 0;
            int elementIndex = 0;
            for (int i = 0; i < reward.Cards.Count; i++)
            {
                var element = cardObjects.GetElementOrClone(elementIndex++);
                var isDuplicate = PlayerCards.IsDuplicate(reward.Cards[i]);
                if (isDuplicate)
                {
                    // sellValue is displayed with "F0", so it appears with no decimals.
                    sellValue += PlayerCards.GetSellPrice(reward.Cards[i]);
                    duplicates.Add(reward.Cards[i]);
                }

                element.Show(reward.Cards[i], isDuplicate);
                element.gameObject.SetActive(true);
                
                animTransforms.Add(element.transform);
            }

            // Leftover card views from a larger earlier reward are hidden.
            while (elementIndex < cardObjects.Count)
            {
                cardObjects[elementIndex++].gameObject.SetActive(false);
            }

            elementIndex = 0;
            for (int i = 0; i < reward.Money.Count; i++)
            {
                var element = moneyElements.GetElementOrClone(elementIndex++);
                element.Show(reward.Money[i]);
                element.gameObject.SetActive(true);
                
                animTransforms.Add(element.transform);
            }
            while (elementIndex < moneyElements.Count)
            {
                moneyElements[elementIndex++].gameObject.SetActive(false);
            }

            if (duplicates.Count > 0)
            {
                sellButton.SetActive(true);
                sellValueText.text = sellValue.ToString("F0");
            }
            else
            {
                sellButton.SetActive(false);
            }

            if (animTransforms.Count > 0)
            {
                // The previous sequence is stopped where it is. Each item's scale is reset to zero
                // below anyway.
                showSequence?.Kill();
                
                skipAnimationButton.SetActive(true);
                showSequence = DOTween.Sequence();

                for (int i = 0; i < animTransforms.Count; i++)
                {
                    // Every item starts invisible, and each appended 0.5 s tween starts after the
                    // previous one. Three cards plus two money entries take 2.5 s in total.
                    animTransforms[i].localScale = Vector3.zero;
                    showSequence.Append(animTransforms[i].DOScale(1, 0.5f));
                }

                showSequence.onComplete = () =>
                {
                    skipAnimationButton.SetActive(false);
                };
            }
        }

        public void SkipAnimation()
        {
            // Kill(true) completes the tweens, so every item jumps to its end scale.
            showSequence?.Kill(true);
            skipAnimationButton.SetActive(false);
        }
        
        public override void Hide(Action onHideCallback)
        {
            // Finishing the sequence on hide keeps items from being left partly scaled.
            if (showSequence != null && showSequence.IsActive())
            {
                showSequence.Kill(true);
            }
            
            base.Hide(onHideCallback);
        }

        public void SellDuplicates()
        {
            if (duplicates.Count <= 0)
            {
                return;
            }

            List<Transform> animTransforms = new();
            
            for (int i = 0; i < duplicates.Count; i++)
            {
                PlayerCards.SellCard(duplicates[i]);

                // The view is matched by Card reference, and only the first match is animated.
                for (int j = 0; j < cardObjects.Count; j++)
                {
                    if (cardObjects[j].Card == duplicates[i])
                    {
                        animTransforms.Add(cardObjects[j].transform);
                        break;
                    }
                }
            }

            if (animTransforms.Count > 0)
            {
                // The reveal is completed first, so the remaining items sit at full scale while
                // the sold ones shrink.
                showSequence?.Kill(true);

                skipAnimationButton.SetActive(true);
                showSequence = DOTween.Sequence();
                
                for (int i = 0; i < animTransforms.Count; i++)
                {
                    // Sold cards shrink to zero one after another, 0.5 s each.
                    showSequence.Append(animTransforms[i].DOScale(0, 0.5f));
                }

                showSequence.onComplete = () =>
                {
                    skipAnimationButton.SetActive(false);
                };
            }

            sellButton.SetActive(false);
        }
    }
}
