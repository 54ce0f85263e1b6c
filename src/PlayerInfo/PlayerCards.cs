/*
 * Keeps the player's card collection and the equipped subset, both persisted to SavePrefs as
 * arrays of Card.ToString() strings. Init loads once. It matches each saved equipped entry to an
 * owned card by ID, rarity and level, so Equipped holds instances from Cards. It then ensures one
 * chassis, tower and weapon are equipped, falling back to catalogue defaults. Chassis, tower and
 * weapon take one slot each, while action weapons and passives share up to three. Each change
 * saves the affected list and raises OnCardsChange.
 */
using Default.Utils;

using System.Collections.Generic;

using Dordevel;

namespace PlayerInfo {
    public static class PlayerCards {
        const string CARDS_KEY = "PlayerCards_Cards";
        const string EQUIPPED_KEY = "PlayerCards_Equipped";

        /// <summary>
        /// Raised after each successful change with the card involved; listeners re-read Cards or
        /// Equipped for the new state.
        /// </summary>
        public static readonly Event<Card> OnCardsChange = new Event<Card>();

        public static readonly List<Card> Equipped = new List<Card>();
        public static readonly List<Card> Cards = new List<Card>();

        /// <summary>
        /// Recomputed on each read as the sum over equipped cards; for example, chassis 10 + tower
        /// 15 + weapon 20 gives 45.
        /// </summary>
        public static int Power {
            get {
                int power = 0;
                for (int i = 0; i < Equipped.Count; i++) {
                    power += Equipped[i].Power;
                }
                return power;
            }
        }

        private static bool initialized = false;

        private static Card[] cardsMass = new Card[10];

        public static void Init() {
            // Repeat calls return here; otherwise the saved cards would be appended to the lists a
            // second time.
            if (initialized) return;

            string[] cards = SavePrefs.Get<string[]>(CARDS_KEY, new string[0]);
            if (null != cards)
            {
                for (int i = 0; i < cards.Length; i++)
                {
                    if (string.IsNullOrEmpty(cards[i]))
                        continue;
                    Cards.Add(new Card(cards[i]));
                }
            }

            string[] equipped = SavePrefs.Get<string[]>(EQUIPPED_KEY, new string[0]);
            if (null != equipped)
            {
                for (int i = 0; i < equipped.Length; i++)
                {
                    if (string.IsNullOrEmpty(equipped[i]))
                        continue;

                    // This card is parsed only to read ID, rarity and level. The matching owned
                    // instance is what gets equipped, and a saved entry with no match is dropped.
                    Card card = new Card(equipped[i]);

                    for (int j = 0; j < Cards.Count; j++)
                    {
                        // If two owned cards are identical, the first one matches every time, so
                        // both saved entries resolve to the same instance.
                        if (Cards[j].ID == card.ID && Cards[j].Rare == card.Rare && Cards[j].Level == card.Level)
                        {
                            Equipped.Add(Cards[j]);
                            break;
                        }
                    }
                }
            }

            // Добавляем пустые слоты при необходимости

            bool hasChassis = false;
            bool hasTower = false;
            bool hasWeapon = false;

            // Only records which of the three mandatory types are present; action and passive
            // cards are ignored here.
            for (int i = 0; i < Equipped.Count; i++)
            {
                switch(Equipped[i].CardBase.Type)
                {
                    case CardBase.CardType.Chassis:
                    if (!hasChassis) hasChassis = true;
                    break;

                    case CardBase.CardType.Tower:
                    if (!hasTower) hasTower = true;
                    break;

                    case CardBase.CardType.Weapon:
                    if (!hasWeapon) hasWeapon = true;
                    break;
                }
            }

            // Prefers the first owned chassis in list order and uses Data.DefaultCards only when
            // the player owns none.
            if (!hasChassis)
            {
                // Устанавливаем хоть какое-нибудь шасси
                for (int i = 0; i < Cards.Count; i++)
                {
                    if (Cards[i].CardBase.Type == CardBase.CardType.Chassis)
                    {
                        Equipped.Add(Cards[i]);
                        hasChassis = true;
                        break;
                    }
                }

                if (!hasChassis)
                {
                    Equipped.Add(Data.DefaultCards.Get(CardBase.CardType.Chassis));
                }
            }

            // Same fallback as for the chassis, applied to the tower slot.
            if (!hasTower)
            {
                // Устанавливаем хоть какую-нибудь башню
                for (int i = 0; i < Cards.Count; i++)
                {
                    if (Cards[i].CardBase.Type == CardBase.CardType.Tower)
                    {
                        Equipped.Add(Cards[i]);
                        hasTower = true;
                        break;
                    }
                }

                if (!hasTower)
                {
                    Equipped.Add(Data.DefaultCards.Get(CardBase.CardType.Tower));
                }
            }

            // Same fallback again for the weapon slot.
            if (!hasWeapon)
            {
                // Устанавливаем хоть какое-нибудь оружие
                for (int i = 0; i < Cards.Count; i++)
                {
                    if (Cards[i].CardBase.Type == CardBase.CardType.Weapon)
                    {
                        Equipped.Add(Cards[i]);
                        hasWeapon = true;
                        break;
                    }
                }

                if (!hasWeapon)
                {
                    Equipped.Add(Data.DefaultCards.Get(CardBase.CardType.Weapon));
                }
            }

            // Default cards created above are not owned yet, so they are added to Cards. Init
            // saves nothing, so they reach storage only on a later SaveCards or SaveEquipped.
            for (int i = 0; i < Equipped.Count; i++)
            {
                if (!Cards.Contains(Equipped[i]))
                {
                    Cards.Add(Equipped[i]);
                }
            }

            initialized = true;
        }

        public static bool EquipCard(Card card)
        {
            if (!Cards.Contains(card)) return false;

            // Single-slot types replace the equipped card of the same type: equipping tower B
            // while tower A is equipped removes A and appends B. Re-equipping the current card
            // removes it and re-adds it.
            if (card.CardBase.Type != CardBase.CardType.ActionWeapon && card.CardBase.Type != CardBase.CardType.Passive)
            {
                for (int i = 0; i < Equipped.Count; i++)
                {
                    if (Equipped[i].CardBase.Type == card.CardBase.Type)
                    {
                        Equipped.RemoveAt(i);
                        break;
                    }
                }

                Equipped.Add(card);

                SaveEquipped();
                OnCardsChange.Invoke(card);
                Amplitude.Instance.logEvent("card_equip");
                
                return true;
            }

            // Action and passive cards share up to three slots; one already equipped keeps its
            // slot.
            if (Equipped.Contains(card)) return false;

            // Counts shared-slot cards and keeps the earliest in list order for eviction. With A,
            // B and C equipped, equipping D leaves B, C and D.
            int actionsCount = 0;
            Card firstAction = null;
            for (int i = 0; i < Equipped.Count; i++)
            {
                if (Equipped[i].CardBase.Type == CardBase.CardType.ActionWeapon || Equipped[i].CardBase.Type == CardBase.CardType.Passive)
                {
                    actionsCount++;
                    if (firstAction == null)
                    {
                        firstAction = Equipped[i];
                    }
                }
            }

            if (actionsCount >= 3)
            {
                Equipped.Remove(firstAction);
            }

            Equipped.Add(card);

            SaveEquipped();
            OnCardsChange.Invoke(card);
            Amplitude.Instance.logEvent("card_equip");
            return true;
        }

        /// <summary>
        /// Only shared-slot cards can be taken off. Chassis, tower and weapon return false and can
        /// change only through EquipCard replacing them.
        /// </summary>
        public static bool PullOffCard(Card card)
        {
            if (!Equipped.Contains(card)) return false;

            if (card.CardBase.Type != CardBase.CardType.ActionWeapon && card.CardBase.Type != CardBase.CardType.Passive) return false;

            Equipped.Remove(card);

            SaveEquipped();
            OnCardsChange.Invoke(card);
            return true;
        }

        /// <summary>
        /// Appends with no duplicate check and saves only the collection, not Equipped.
        /// </summary>
        public static void AddCard(Card card) {
            Cards.Add(card);
            SaveCards();
            OnCardsChange.Invoke(card);
            Amplitude.Instance.logEvent("card_get", new Dictionary<string, object>(){{"id", card.ID}, {"rare", card.Rare}});
        }

        /// <summary>
        /// Builds a Card from ID and rarity only and routes it through AddCard, so saving, the
        /// event and logging still happen.
        /// </summary>
        public static void AddCard(int cardID, CardBase.CardRare rareType) {
            AddCard(new Card {
                ID = cardID,
                Rare = rareType
            });
        }

        /// <summary>
        /// True when another card with the same ID has an equal or higher rarity value; the card
        /// itself is excluded by the != comparison.
        /// </summary>
        public static bool IsDuplicate (Card card) {
            for (int i = 0; i < Cards.Count; i++) {
                if (Cards[i] != card && Cards[i].ID == card.ID && Cards[i].Rare >= card.Rare) {
                    return true;
                }
            }

            return false;
        }

        public static int GetSellPrice (Card card) {
            // Rarity enum value plus one, times 100: value 0 sells for 100 and value 2 for 300.
            return ((int)card.Rare + 1) * 100;
        }

        public static void SellCard (Card card) {
			// Equipped and unowned cards are ignored, so a sale never removes an equipped card.
			if (Equipped.Contains (card) || !Cards.Contains (card))
				return;

			Cards.Remove (card);
            // Money.Add goes through Money.Set, which persists the balance and notifies
            // MoneyShower instances at once.
            PlayerInfo.Money.Add(PlayerInfo.Money.Param.Money, GetSellPrice(card));
            SaveCards();
            OnCardsChange.Invoke(card);
			Amplitude.Instance.logEvent("card_sell", new Dictionary<string, object>(){{"id", card.ID}, {"rare", card.Rare}, {"level", card.Level}});

            PlayerStatistics.Add(PlayerStatistics.ParamType.CardsSold, 1);
        }

        /// <summary>
        /// Rewrites the whole collection each time and flushes with SavePrefs.Save; Init parses
        /// these strings back with the Card(string) constructor.
        /// </summary>
        static void SaveCards() {
            string[] serializedCards = new string[Cards.Count];
            for (int i = 0; i < Cards.Count; i++) {
                serializedCards[i] = Cards[i].ToString();
            }
            SavePrefs.Set(CARDS_KEY, serializedCards);
            SavePrefs.Save();
        }

        static void SaveEquipped () {
            string[] serializedCards = new string[Equipped.Count];
            for (int i = 0; i < Equipped.Count; i++) {
                serializedCards[i] = Equipped[i].ToString();
            }
            SavePrefs.Set(EQUIPPED_KEY, serializedCards);
            SavePrefs.Save();
        }

        /// <summary>
        /// Changes the shared instance, so Cards and Equipped both see the new level. Both lists
        /// are saved because each stores the level, and Init matches equipped entries by level.
        /// </summary>
        public static void LevelUpCard(Card card)
        {
            card.Level++;

            SaveCards();
            SaveEquipped();
            OnCardsChange.Invoke(card);
            Amplitude.Instance.logEvent("card_upgrade", new Dictionary<string, object>(){{"id", card.ID}, {"rare", card.Rare}, {"level", card.Level}});
            PlayerStatistics.Add(PlayerStatistics.ParamType.CardsUpgrade, 1);
        }
    }
}
