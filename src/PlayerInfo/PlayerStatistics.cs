using System.Collections.Generic;
using UnityEngine;
using PlayerInfo;
using Default.Utils;
using Dordevel;

namespace PlayerInfo
{
    /// <summary>Информация о статистике игрока. Доступна через PlayerInfo. Данные о количестве использований подсчитываются локально, не синхронизируются</summary>
    public static class PlayerStatistics
    {
        private static bool initialized = false;
        private static readonly Dictionary<ParamType, int> values = new Dictionary<ParamType, int>();
        private static readonly List<ParamType> usedKeys = new List<ParamType>();
        private static string playerName;

        public enum ParamType
        {
            Session,        // Количество сессий
            GameStart,      // Количество начальных запусков игры
            GameOver,       // Количество проигранных игр
            GameWon,        // Количество выйгранных игр
            Kill,           // Количество убийств
            Death,          // Количество раз, когда игрок был убит
            Damage,         // Всего урона нанесено игроком
            CasesGot,       // Всего кейсов было получено
            CasesOpen,      // Всего кейсов было открыто
            CardsSold,      // Всего карт было продано
            CardsUpgrade,   // Всего карт было улучшено
            Shots,          // Всего выстрелов
            Hits,           // Всего попаданий
        }


        /// <summary>Инициализация служебных данных</summary>
        public static void Init()
        {
            if (initialized == true) return;
            // The name is stored in plain form, without encryption, unlike the case data.
            playerName = SavePrefs.GetString("PlayerName", string.Empty, false);
            if (string.IsNullOrEmpty(playerName)) 
            {
                playerName = NameGenerator.GetName();
                SavePrefs.SetString("PlayerName", playerName, false);
                SavePrefs.Save();
            }

            int[] keys = SavePrefs.Get<int[]>("PlayerStatistics_keys", new int[0]);
            int[] values = SavePrefs.Get<int[]>("PlayerStatistics_values", new int[0]);
            // The keys and values arrays are paired by index; if their lengths differ, the extra
            // entries are ignored.
            for (int i = 0; i < keys.Length && i < values.Length; i++)
            {
                PlayerStatistics.values.Add((ParamType)keys[i], values[i]);
                usedKeys.Add((ParamType)keys[i]);
            }

            initialized = true;
        }


        /// <summary>Получить имя игрока</summary>
        public static string Name { get {  return playerName; } }


        /// <summary>Получить значение статистики</summary>
        public static int Get(ParamType type)
        {
            if (values.ContainsKey(type))
            {
                return values[type];
            }
            return 0;
        }


        /// <summary>Увеличить на заданное количество (по умолчанию на 1)</summary>
        public static void Add(ParamType type, int value = 1)
        {
            if (values.ContainsKey(type) == false)
            {
                // usedKeys records the order of insertion, which Save uses to keep the two arrays
                // matching.
                values.Add(type, value);
                usedKeys.Add(type);
            }
            else
                values[type] += value;

            Save();
        }


        /// <summary>Во избежании ложных срабатываний, харнит данные в PlayerPrefs, без использования хешей</summary>
        private static void Save()
        {
            int[] keys = new int[PlayerStatistics.values.Count];
            int[] values = new int[PlayerStatistics.values.Count];
            for (int i = 0; i < usedKeys.Count; i++)
            {
                keys[i] = (int)usedKeys[i];
                values[i] = PlayerStatistics.values[usedKeys[i]];
            }
            // Sets the values without calling SavePrefs.Save, so they reach PlayerPrefs only on
            // the next Save made elsewhere.
            SavePrefs.Set<int[]>("PlayerStatistics_keys", keys, false);
            SavePrefs.Set<int[]>("PlayerStatistics_values", values, false);
        }
    }
}
