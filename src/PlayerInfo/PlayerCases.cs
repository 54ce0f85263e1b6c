using System;
using System.Collections.Generic;
using System.Linq;
using Data;
using Default.Utils;
using UnityEngine;
using Dordevel;

namespace PlayerInfo
{
    /// <summary>Информация о кейсах игрока. Доступна через PlayerInfo. </summary>
    public static class PlayerCases
    {
        /// <summary>Событие, вызывается при любом действии с кейсом (получение, старт таймера, открытие)</summary>
        public static readonly Event<Case> OnCasesAction = new Event<Case>();
        /// <summary>Максимальное количество кейсов в списке</summary>
        private const int maxCaseCount = 4;

        /// <summary>Список доступных кейсов. Доступна с 0 до CaseCount</summary>
        private static List<CaseRow> cases = new List<CaseRow>();
        /// <summary>Список мгновенных кейсов, без таймера</summary>
        private static List<Case> instantCases = new List<Case>();

        private static bool initialized = false;


        /// <summary>
        /// Строка для кейса. Содержит айди кейса и время, когда будет доступно его открывание
        /// </summary>
        [System.Serializable]
        public class CaseRow
        {
            public int CaseID;
            public DateTime OpenAt;


            /// <summary>
            /// OpenAt is fixed when the row is created, so a timed case starts its countdown the
            /// moment it is received, measured against SynchronizedTime rather than the device
            /// clock.
            /// </summary>
            public CaseRow(Case @case)
            {
                CaseID = @case.ID;
                OpenAt = SynchronizedTime.Time.AddSeconds(@case.TimeToOpen);
            }


            /// <summary>
            /// Parses the "id|ticks" form written by ToString; for example "3|638000000000000000"
            /// gives CaseID 3.
            /// </summary>
            public CaseRow(string data)
            {
                try
                {
                    var split = data.Split('|');
                    CaseID = Convert.ToInt32(split[0]);
                    OpenAt = new System.DateTime(Convert.ToInt64(split[1]));
                }
                catch (Exception)
                {
                    // Any malformed row falls back to case 0 with a fresh full timer instead of
                    // failing the whole load, so one bad entry never discards the others.
                    CaseID = 0;
                    OpenAt = SynchronizedTime.Time.AddSeconds(CaseList.GetCase(0).TimeToOpen);
                }
            }


            public override string ToString()
            {
                // Ticks keep full DateTime precision, so a save and reload round-trips OpenAt
                // exactly.
                return CaseID + "|" + OpenAt.Ticks.ToString();
            }
        }


        /// <summary>Награда за кейс</summary>
        public class CaseReward
        {
            /// <summary>Выдаваемые карты</summary>
            public List<Card> Cards;
            /// <summary>Выдаваемые деньги</summary>
            public List<Price> Money;


            public CaseReward()
            {
                Cards = new List<Card>();
                Money = new List<Price>();
            }
        }


        /// <summary>Инициализация служебных данных: загрузка сохраненных кейсов</summary>
        public static void Init()
        {
            // Init appends to the lists, so running it twice would duplicate every saved case.
            if (initialized == true) return;

            // Both case keys are read and written with useCrypto true; changing that flag on one
            // side only would make saved cases unreadable.
            string[] casesData = SavePrefs.Get<string[]>("PlayerCases_Cases", new string[0], true);
            if (casesData != null)
            {
                for (int i = 0; i < casesData.Length; i++)
                {
                    // Empty entries are skipped, while a non-empty but broken entry still becomes
                    // a fallback row.
                    if (string.IsNullOrEmpty(casesData[i])) continue;
                    cases.Add(new CaseRow(casesData[i]));
                }
            }

            int[] instantCaseIDs = SavePrefs.Get<int[]>("PlayerCases_InstantCases", new int[0], true);
            for (int i = 0; i < instantCaseIDs.Length; i++)
            {
                // Instant cases are stored by ID only and resolved again on load; IDs no longer in
                // CaseList are dropped quietly.
                Case @case = CaseList.GetCase(instantCaseIDs[i]);
                if (@case != null) instantCases.Add(@case);
            }

            initialized = true;
        }


        /// <summary>Получить кейс c заданным айди</summary>
        public static bool AddCase(int caseId)
        {
            Case @case = CaseList.GetCase(caseId);
            return AddCase(@case);
        }


        /// <summary>Получить кейс</summary>
        public static bool AddCase(Case @case)
        {
            // A null case, which includes an unknown id or name from the other overloads, is
            // rejected before anything is saved or logged.
            if (@case == null) return false;

            // Добавление мгновенного кейса
            if (@case.TimeToOpen <= 0)
            {
                // A TimeToOpen of zero or less means no timer; instant cases have no count limit.
                instantCases.Add(@case);
                SaveInstantCases();

                OnCasesAction.Invoke(@case);

                Amplitude.Instance.logEvent("case_get", new Dictionary<string, object>() {
                    { "id", @case.ID },
                    { "case_count", cases.Count }
                });
                PlayerStatistics.Add(PlayerStatistics.ParamType.CasesGot);

                return true;
            }

            // Проверка на лимит кейсов
            if (cases.Count >= maxCaseCount)
            {
                Amplitude.Instance.logEvent("case_lost", new Dictionary<string, object>() { { "id", @case.ID } });
                return false;
            }

            // The row is saved before subscribers are notified, so a handler that reads or saves
            // state sees the new case already persisted.
            cases.Add(new CaseRow(@case));
            SaveCases();

            OnCasesAction.Invoke(@case);

            Amplitude.Instance.logEvent("case_get", new Dictionary<string, object>() {
                { "id", @case.ID },
                { "case_count", cases.Count }
            });
            PlayerStatistics.Add(PlayerStatistics.ParamType.CasesGot);

            return true;
        }


        /// <summary>Получить кейс по имени</summary>
        public static bool AddCase(string caseName)
        {
            Case @case = CaseList.GetCase(caseName);
            return AddCase(@case);
        }


        /// <summary>Количество кейсов игрока</summary>
        public static int CaseCount { get { return cases.Count; } }
        /// <summary>Количество мгновенных кейсов</summary>
        public static int InstantCaseCount { get { return instantCases.Count; } }


        /// <summary>Получить кейс из списка по индексу. Возвращает null в случае, если такого кейса не существует</summary>
        public static CaseRow GetCase(int index)
        {
            if (index < 0 || index >= cases.Count) return null;
            return cases[index];
        }


        /// <summary>Получить мгновенный кейс из списка по индексу. Возвращает null в случае, если такого кейса не существует</summary>
        public static Case GetInstantCase(int index)
        {
            if (index < 0 || index >= instantCases.Count) return null;
            return instantCases[index];
        }


        /// <summary>Открыть кейс, если это возможно. Возвращает награду или null</summary>
        public static CaseReward OpenCase(CaseRow caseRow)
        {
            if (caseRow == null) return null;    // Проверка на корректный кейс
            // Contains compares references, so only a row obtained from GetCase is accepted, not
            // an equal copy.
            if (cases.Contains(caseRow) == false) return null;// Проверка на наличие кейса в списке

            Case @case = CaseList.GetCase(caseRow.CaseID);
            if (@case == null) return null;// Проверка на существование кейса по айди
            // A positive number of seconds left means the timer is still running; exactly zero is
            // already openable.
            if ((caseRow.OpenAt - SynchronizedTime.Time).TotalSeconds > 0) return null;// проверка на доступность открывания

            // The case is removed and saved before the loot is granted, so an exception during
            // generation cannot let the same case be opened again.
            cases.Remove(caseRow);
            SaveCases();

            OnCasesAction.Invoke(@case);

            Amplitude.Instance.logEvent("case_open", new Dictionary<string, object>() { { "id", @case.ID } });
            PlayerStatistics.Add(PlayerStatistics.ParamType.CasesOpen);

            return GenerateLoot(@case);
        }


        /// <summary>Открыть мгновенный кейс. Возвращает награду или null, если кейса нет в списке</summary>
        public static CaseReward OpenInstantCase(Case @case)
        {
            if (@case == null) return null;    // Проверка на корректный кейс
            if (instantCases.Contains(@case) == false) return null;// Проверка на наличие кейса в списке

            instantCases.Remove(@case);
            SaveInstantCases();

            OnCasesAction.Invoke(@case);

            Amplitude.Instance.logEvent("case_open", new Dictionary<string, object>() { { "id", @case.ID } });
            PlayerStatistics.Add(PlayerStatistics.ParamType.CasesOpen);

            return GenerateLoot(@case);
        }


        /// <summary>Сгенерировать лут из кейса и добавить в аккаунт игрока</summary>
        private static CaseReward GenerateLoot(Case @case)
        {
            CaseReward reward = new CaseReward();

            if (@case.Resourses != null)
            {
                for (int i = 0; i < @case.Resourses.Length; i++)
                {
                    Price price = new Price()
                    {
                        Type = @case.Resourses[i].Type,
                        Value = UnityEngine.Random.Range(@case.Resourses[i].MinCount, @case.Resourses[i].MaxCount)
                    };
                    reward.Money.Add(price);
                    PlayerInfo.Money.Add(price);
                }
            }

            if (@case.Cards != null)
            {
                for (int i = 0; i < @case.Cards.Length; i++)
                {
                    // Each card group builds its own pool; the rarity given to a dropped card is
                    // the group's CardRare, not the card's own.
                    List<CardBase> availableCards = new List<CardBase>();

                    // из каждого импорта нам нужно выдать как минимум 1 карту
                    if (@case.Cards[i].AllCards == false)
                    {
                        for (int j = 0; j < @case.Cards[i].Cards.Length; j++)
                        {
                            availableCards.Add(CardList.GetCard(@case.Cards[i].Cards[j].Name));
                        }
                    }
                    else //Ищем все карты, которые содержат такую редкость в списке
                    {
                        CardBase[] allCards = CardList.GetAllCards();
                        for (int j = 0; j < allCards.Length; j++)
                        {
                            if (allCards[j].AvailableRare.Contains(@case.Cards[i].CardRare))
                            {
                                availableCards.Add(allCards[j]);
                            }
                        }
                    }

                    for (int j = 0; j < @case.Cards[i].MaxCount; j++)
                    {
                        // пробуем выдать случайную карту
                        if (availableCards.Count == 0 || (j >= @case.Cards[i].MinCount && UnityEngine.Random.value > @case.Cards[i].DropChance)) continue;

                        // Cards are drawn with replacement, so the same card can come out more
                        // than once.
                        int rand = UnityEngine.Random.Range(0, availableCards.Count);

                        Card card = new Card()
                        {
                            ID = availableCards[rand].ID,  
                            Rare = @case.Cards[i].CardRare
                        };
                        reward.Cards.Add(card);
                        PlayerCards.AddCard(card);
                    }
                }
            }

            return reward;
        }


        /// <summary>Сохранить кейсы после ускорения и оповестить подписчиков</summary>
        public static void CaseBoost(CaseRow caseRow)
        {
            SaveCases();
            Case @case = CaseList.GetCase(caseRow.CaseID);
            if (@case != null) OnCasesAction.Invoke(@case);
        }


        public static void SaveCases()
        {
            string[] data = new string[cases.Count];
            for (int i = 0; i < cases.Count; i++)
            {
                data[i] = cases[i].ToString();
            }
            SavePrefs.Set<string[]>("PlayerCases_Cases", data, true);
            // Writes straight to PlayerPrefs on every change.
            SavePrefs.Save();
        }


        public static void SaveInstantCases()
        {
            int[] data = new int[instantCases.Count];
            for (int i = 0; i < instantCases.Count; i++)
            {
                data[i] = instantCases[i].ID;
            }
            SavePrefs.Set<int[]>("PlayerCases_InstantCases", data, true);
            SavePrefs.Save();
        }
    }
}
