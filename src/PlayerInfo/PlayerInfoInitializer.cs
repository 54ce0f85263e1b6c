/*
 * Runs the player data initializers once, in the order cards, money, cases, statistics; the flag
 * is set only after all four return, so a throw lets a later call retry.
 */
using UnityEngine;

namespace PlayerInfo
{
    /// <summary>Инициализирует все подинформации</summary>
    public static class PlayerInfoInitializer
    {
        private static bool initialized = false;


        /// <summary>Инициализация всех данных игрока</summary>
        public static void Init()
        {
            if (initialized == true) return;

            PlayerCards.Init();
            Money.Init();
            PlayerCases.Init();
            PlayerStatistics.Init();

            initialized = true;
        }
    }
}
