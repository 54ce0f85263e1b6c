/*
 * Stores a tank's combat parameters by ParamType. staticValues sums every card's values onto
 * defaults, while temporalValues starts at 1 and is raised by timed bonuses; the indexer
 * multiplies the two. Weapon and action-weapon cards also fill separate per-weapon tables, read
 * through GetWeaponParam and GetActionWeaponParam. Bonuses expire only when Refresh is called,
 * which compares the wall-clock time since AddBonus with each bonus's Time.
 */
using Default.Utils;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Tank
{
    /// <summary>Класс, который содержит боевые значения (ХП, скорость и т.п.) для танка</summary>
    public class TankParams
	{
        /// <summary>Тип параметра</summary>
        public enum ParamType
        {
            Health,
            Speed,
            Mass,

            Damage,
            Scatter,
            AimDelay,
            Reload,
            Range,
        }

        /// <summary>Класс, хранящий значение конкретного параметра</summary>
        [Serializable]
        public class ParamValue
        {
            /// <summary>Тип параметра</summary>
            public ParamType Type;
            /// <summary>Значение параметра</summary>
            public float Value;
        }


        /// <summary>Класс, хранящий бонус к параметрам</summary>
        [Serializable]
        public class Bonus
        {
            /// <summary>Изменения к параметрам</summary>
            public ParamValue[] Values;
            /// <summary>Время действия бонуса</summary>
            public float Time;
        }


        /// <summary>Словарь, хранящий постоянные значения боёвых параметров</summary>
        Dictionary<ParamType, float> staticValues;
        /// <summary>Словарь, хранящий временные значения боёвых параметров (которые обнуляются после действия назначенных бонусов)</summary>
        Dictionary<ParamType, float> temporalValues;
        /// <summary>Лист активных бонусов</summary>
        List<ValuePair<Bonus, DateTime>> bonusList;

        /// <summary>Словарь, хранящий боевые значения параметров для активного вооружения</summary>
        Dictionary<ParamType, float> weaponValues;
        /// <summary>Словарь, хранящий боевые значения параметров для действий</summary>
        Dictionary<ActionWeapon, Dictionary<ParamType, float>> actionWeaponValues;

        /// <summary>Конструктор класса</summary>
        public TankParams()
        {
            // Health, Speed and Mass start at 0, so their values come entirely from cards. The
            // other parameters start at 1, and card values are added onto that.
            staticValues = new Dictionary<ParamType, float>()
            {
                { ParamType.Health, 0},
                { ParamType.Speed, 0},
                { ParamType.Mass, 0},
                { ParamType.Damage, 1},
                { ParamType.Scatter, 1},
                { ParamType.AimDelay, 1},
                { ParamType.Reload, 1},
                { ParamType.Range, 1},
            };

            // A multiplier of 1 leaves each static value unchanged until a bonus is added.
            temporalValues = new Dictionary<ParamType, float>()
            {
                { ParamType.Health, 1},
                { ParamType.Speed, 1},
                { ParamType.Mass, 1},
                { ParamType.Damage, 1},
                { ParamType.Scatter, 1},
                { ParamType.AimDelay, 1},
                { ParamType.Reload, 1},
                { ParamType.Range, 1},
            };

            bonusList = new List<ValuePair<Bonus, DateTime>>();

            weaponValues = new Dictionary<ParamType, float>()
            {
                { ParamType.Health, 0},
                { ParamType.Speed, 0},
                { ParamType.Mass, 0},
                { ParamType.Damage, 1},
                { ParamType.Scatter, 1},
                { ParamType.AimDelay, 1},
                { ParamType.Reload, 1},
                { ParamType.Range, 1},
            };
            // Filled only by the card constructor, with one entry for each distinct action weapon
            // found on a card.
            actionWeaponValues = new Dictionary<ActionWeapon, Dictionary<ParamType, float>>();
        }

        /// <summary>Конструктор класса с расчётом боевых значений из карточек</summary>
        public TankParams(List<Card> cards) : this()
        {
            for (int i = 0; i < cards.Count; i++)
            {
                // Cards without Values contribute nothing, and their weapon is not looked up
                // either.
                if (cards[i].Values == null)
                    continue;
                ActionWeapon actionWeapon = null;
                Weapon weapon = null;
                if(cards[i].CardBase.Type == CardBase.CardType.ActionWeapon)
				{
                    actionWeapon = Data.WeaponList.GetActionWeapon(((ActionWeaponCardBase)cards[i].CardBase).ActionWeaponID);
                    // Two cards for the same action weapon share one table, so their values add
                    // up.
                    if (actionWeapon != null && !actionWeaponValues.ContainsKey(actionWeapon))
                        actionWeaponValues.Add(actionWeapon, new Dictionary<ParamType, float>()
                        {
                            { ParamType.Health, 0},
                            { ParamType.Speed, 0},
                            { ParamType.Mass, 0},
                            { ParamType.Damage, 1},
                            { ParamType.Scatter, 1},
                            { ParamType.AimDelay, 1},
                            { ParamType.Reload, 1},
                            { ParamType.Range, 1},
                        });
                }
                else if (cards[i].CardBase.Type == CardBase.CardType.Weapon)
				{
                    weapon = Data.WeaponList.GetWeapon(((WeaponCardBase)cards[i].CardBase).WeaponID);
                }
                for (int j = 0; j < cards[i].Values.Length; j++)
				{
                    // Weapon-card values other than Health go to weaponValues, and
                    // action-weapon-card values go to that weapon's table. Every value, including
                    // weapon values, is also added to staticValues. For example, a weapon card
                    // with Damage 0.5 gives Damage 1.5 in both weaponValues and staticValues if no
                    // other card adds Damage.
                    if (weapon != null && cards[i].Values[j].Type != ParamType.Health)
                        weaponValues[cards[i].Values[j].Type] += cards[i].Values[j].Value;
                    else if (actionWeapon != null)
                        actionWeaponValues[actionWeapon][cards[i].Values[j].Type] += cards[i].Values[j].Value;
                    staticValues[cards[i].Values[j].Type] += cards[i].Values[j].Value;
                }
            }
        }

        /// <summary>Свойство для получения текущего значения боевого параметра</summary>
        public float this[ParamType key]
        {
            // For example, a static Damage of 1.5 with a +0.2 Damage bonus active gives 1.5 * 1.2
            // = 1.8.
            get => staticValues[key] * temporalValues[key];
        }

        /// <summary>Добавить бонус</summary>
        public void AddBonus(Bonus bonus)
        {
            // The start time comes from DateTime.Now, so a bonus lasts in real time, unaffected by
            // Time.timeScale or pausing.
            bonusList.Add(new ValuePair<Bonus, DateTime>(bonus, DateTime.Now));
            for (int i = 0; i < bonus.Values.Length; i++)
            {
                // Bonuses add to the multiplier rather than multiply it, so two +0.2 Damage
                // bonuses give 1.4, not 1.44.
                temporalValues[bonus.Values[i].Type] += bonus.Values[i].Value;
            }
        }
        /// <summary>Получить значение параметра вооружения</summary>
        public float GetWeaponParam(ParamType key)
        {
            return weaponValues[key];
        }
        /// <summary>Получить значение параметра действия вооружения</summary>
        public float GetActionWeaponParam(ActionWeapon actionWeapon, ParamType key)
        {
            // Dictionary indexing throws KeyNotFoundException for an action weapon that came from
            // no card.
            return actionWeaponValues[actionWeapon][key];
        }
        void RemoveBonus(Bonus bonus)
        {
            for (int i = 0; i < bonusList.Count; i++)
            {
                // Matches by reference and removes only the first entry for that bonus object.
                if (bonusList[i].Key == bonus)
                {
                    RemoveBonus(i);
                    return;
                }
            }
        }
        /// <summary>Убрать действие назначенного бонуса</summary>
        void RemoveBonus(int id)
        {
            for (int i = 0; i < bonusList[id].Key.Values.Length; i++)
            {
                // Subtracts exactly what AddBonus added, which brings the multiplier back down.
                temporalValues[bonusList[id].Key.Values[i].Type] -= bonusList[id].Key.Values[i].Value;
            }
            bonusList.RemoveAt(id);
        }

        /// <summary>Обновить состояни контейнера</summary>
        public void Refresh()
        {
            DateTime now = DateTime.Now;
            for (int i = 0; i < bonusList.Count; i++)
            {
                // A bonus expires once more than Time seconds have passed. The i-- keeps the index
                // on the element that shifted into the removed slot, so none is skipped.
                if ((now - bonusList[i].Value).TotalSeconds > bonusList[i].Key.Time)
                {
                    RemoveBonus(i);
                    i--;
                }
            }
        }

    }
}
