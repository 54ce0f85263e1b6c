using System.Collections.Generic;
using UnityEngine;

namespace Game.AI {
    /// <summary>
    /// Builds a bot deck: one card per id, with a rarity from the card's AvailableRare and a level
    /// chosen so that the summed Power comes as close to the wanted power as the cards allow.
    /// </summary>
    public static class DuelistCards {
        /// <summary>One choice of rarity and level with its power.</summary>
        struct Option {
            public CardBase.CardRare Rare;
            public int Level;
            public int Power;
        }

        public static List<Card> GenerateCards(float power, int[] cardIds)
        {
            var cards = new List<Card>();
            var options = new List<List<Option>>();
            for (int i = 0; i < cardIds.Length; i++)
            {
                var card = new Card { ID = cardIds[i] };
                cards.Add(card);
                options.Add(GetOptions(card));
            }

            // Start from the same share of each card's range, the one whose total is nearest ...
            int[] pick = new int[cards.Count];
            float bestDelta = float.MaxValue;
            for (int step = 0; step <= 20; step++)
            {
                int[] p = new int[cards.Count];
                for (int i = 0; i < p.Length; i++)
                    p[i] = Mathf.RoundToInt(step / 20f * (options[i].Count - 1));
                float delta = Mathf.Abs(Total(options, p) - power);
                if (delta < bestDelta)
                {
                    bestDelta = delta;
                    pick = p;
                }
            }
            // ... then move one card at a time while that brings the total nearer.
            for (bool changed = true; changed;)
            {
                changed = false;
                for (int i = 0; i < pick.Length; i++)
                {
                    if (options[i].Count == 0)
                        continue;
                    int rest = Total(options, pick) - options[i][pick[i]].Power;
                    for (int j = 0; j < options[i].Count; j++)
                        if (Mathf.Abs(rest + options[i][j].Power - power) < Mathf.Abs(rest + options[i][pick[i]].Power - power) - 0.001f)
                        {
                            pick[i] = j;
                            changed = true;
                        }
                }
            }

            for (int i = 0; i < cards.Count; i++)
            {
                if (options[i].Count == 0)
                    continue;
                cards[i].Rare = options[i][pick[i]].Rare;
                cards[i].Level = options[i][pick[i]].Level;
            }
            return cards;
        }

        /// <summary>Every rarity and level of the card, weakest first; empty for an unknown id.</summary>
        static List<Option> GetOptions(Card card)
        {
            var list = new List<Option>();
            var cardBase = card.CardBase;
            if (cardBase == null || cardBase.AvailableRare == null)
                return list;
            for (int r = 0; r < cardBase.AvailableRare.Length; r++)
                for (int level = 1; level <= Card.MaxLevel; level++)
                {
                    card.Rare = cardBase.AvailableRare[r];
                    card.Level = level;
                    list.Add(new Option { Rare = card.Rare, Level = level, Power = card.Power });
                }
            list.Sort((a, b) => a.Power != b.Power ? a.Power.CompareTo(b.Power) : a.Level.CompareTo(b.Level));
            return list;
        }

        static int Total(List<List<Option>> options, int[] pick)
        {
            int total = 0;
            for (int i = 0; i < pick.Length; i++)
                if (options[i].Count > 0)
                    total += options[i][pick[i]].Power;
            return total;
        }
    }
}
