using Data;
using UnityEngine;


namespace PlayerInfo
{
    /// <summary>Информация о уровне игрока. Доступна через PlayerInfo. </summary>
    public static class PlayerLevel
    {
        /* Таблица, которая содержит необходимый опыт для повышения уровня */
        private readonly static int[] expToLevel = new int[]{ 100, 200, 300, 400, 510, 650, 840, 1100, 1450, 1910, 2500, 3240, 4150, 5250, 6560, 8100, 9890, 11950, 14300, 16960, 19950, 23290, 27000, 31100, 35610, 40550, 45940, 51800, 58150 };

        private static int level = 0;
        private static int expToThisLevel = 0;
        private static bool subscribed = false;


        /// <summary>Опыт находится в таблице Money и выводится в качестве параметра - экспы, плюс информация об уровне (номер уровня и опыт)</summary>
        private static void Recalc()
        {
            // The level is rebuilt from total experience each time, so it stays correct even when
            // experience goes down.
            level = 0;
            expToThisLevel = 0;

            int expToNextLevel = CalcExpToLevel(level + 1);

            float globalExp = Money.Get(Money.Param.Experience);
            // The thresholds add up: reaching level 1 needs 0, level 2 needs 100, level 3 needs
            // 300, level 4 needs 600. With 350 experience the result is level 3 and expToThisLevel
            // 300.
            while (expToNextLevel <= globalExp)
            {
                expToThisLevel += CalcExpToLevel(level + 1);
                level++;
                expToNextLevel += CalcExpToLevel(level + 1);
            }

            // The subscription is made on the first Recalc only, so a later change in experience
            // triggers a recompute.
            if (subscribed == false)
            {
                Money.OnParamChanged.AddListener(Recalc);
                subscribed = true;
            }
        }


        private static void Recalc(Money.Param type, int value)
        {
            Recalc();
        }


        /// <summary>Текущий уровень игрока</summary>
        public static int Level
        {
            get
            {
                // Level is computed only while it is below 1; after that it is refreshed through
                // the OnParamChanged subscription.
                if (level < 1) Recalc();
                return level;
            }
        }


        /// <summary>Количество опыта, необходимое для перехода на следующий уровень</summary>
        public static int ExpToLevel
        {
            get
            {
                return CalcExpToLevel(PlayerLevel.Level + 1);
            }
        }


        /// <summary>Текущий опыт игрока на этом уровне. Доступна с 0 до ExpToLevel</summary>
        public static int CurrentExp
        {
            get
            {
                // Uses the cached expToThisLevel, filled here when Level has not been read yet.
                if (level < 1) Recalc();
                return Money.Get(Money.Param.Experience) - expToThisLevel;
            }
        }


        /// <summary>Получение параметра опыта необходимого для перехода на заданный уровень</summary>
        private static int CalcExpToLevel(int level)
        {
            // Первый уровень открывается бесплатно 
            if (level <= 1) return 0;

            // expToLevel[0] - необходимый опыт для открытия 2го уровня

            // проверка на крайние значения
            if (level - 2 >= expToLevel.Length) return expToLevel[expToLevel.Length - 1];
            // Past the end of the table every further level costs the last entry, 58150.
            return expToLevel[level - 2];
        }
    }
}
