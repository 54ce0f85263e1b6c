/*
 * Holds soft currency, premium currency and experience as SInt values in a dictionary, mirrored to
 * SavePrefs under the prefix plus each enum name. Init must run before any other member. It first
 * writes defaults for missing keys, then loads each Param by casting indices 0..n-1, so the enum
 * values must stay contiguous from zero. Set writes both storage and memory and then raises
 * OnParamChanged, and Add clamps at zero and goes through Set. Price pairs a Param with an amount,
 * and the array overloads apply or check several prices in turn.
 */
using System.Collections.Generic;
using Default.Utils;
using UnityEngine;
using Dordevel;
using Default;

namespace PlayerInfo
{
    public static class Money
    {
        public enum Param
        {
            Money,
            PremiumMoney,
            Experience
        }

        const string PREFS_NAME = "PlayerInfo_Money_";

        public static Event<Param, int> OnParamChanged = new Event<Param, int>();

        /// <summary>
        /// Created only by Init; Get, Set, Add and Check fail on a null dictionary or a missing
        /// key.
        /// </summary>
        static Dictionary<Param, SInt> _values;

        public static void Init()
        {
            SetDefaults();
            _values = new Dictionary<Param, SInt>();

            for (int i = 0; i < System.Enum.GetNames(typeof(Param)).Length; i++) {
                _values.Add((Param)i, new SInt(SavePrefs.GetInt(PREFS_NAME + (Param)i, 0)));
            }
        }

        public static int Get(Param key)
        {
            return _values[key].Value;
        }

        public static void Set(Param key, int value)
        {
            SavePrefs.SetInt(PREFS_NAME + key, value);
            _values[key].Value = value;
            if (null != OnParamChanged)
                OnParamChanged.Invoke(key, value);
        }

        public static void Add(Param key, int value)
        {
            int newValue = _values[key].Value + value;
            // Balances never go negative: with 100 money, Add(Money, -150) stores 0, not -50.
            if (newValue < 0) newValue = 0;
            Set(key, newValue);
        }

        public static bool Check(Param key, int value)
        {
            return _values[key].Value >= value;
        }

        /// <summary>
        /// Seeds first-run values (250, 10, 0) only for keys that don't exist yet, so saved
        /// progress is never overwritten.
        /// </summary>
        public static void SetDefaults()
        {
            if (!SavePrefs.HasKey(PREFS_NAME + Param.Money)) {
                SavePrefs.SetInt(PREFS_NAME + Param.Money, 250);
            }

            if (!SavePrefs.HasKey(PREFS_NAME + Param.PremiumMoney)) {
                SavePrefs.SetInt(PREFS_NAME + Param.PremiumMoney, 10);
            }

            if (!SavePrefs.HasKey(PREFS_NAME + Param.Experience)) {
                SavePrefs.SetInt(PREFS_NAME + Param.Experience, 0);
            }
        }
        
        public static void Add(Price price)
        {
            Add(price.Type, price.Value);
        }

        /// <summary>
        /// With minus set, each entry is negated so the array can be charged. Funds are not checked
        /// here, and each entry is clamped at zero on its own.
        /// </summary>
        public static void Add(Price[] price, bool minus = false)
        {
            for (int i = 0; i < price.Length; i++) {
                if (minus) {
                    Add(price[i].Type, -price[i].Value);
                } else {
                    Add(price[i].Type, price[i].Value);
                }
            }
        }
        
        public static bool Check(Price price)
        {
            return Check(price.Type, price.Value);
        }

        /// <summary>
        /// Each entry is compared with the full balance separately, so two entries of the same
        /// Param are not summed; an empty array returns true.
        /// </summary>
        public static bool Check(Price[] price)
        {
            for (int i = 0; i < price.Length; i++) {
                if (!Check(price[i].Type, price[i].Value)) {
                    return false;
                }
            }

            return true;
        }
    }

    [System.Serializable]
    public class Price
    {
        public Money.Param Type;
        public int Value;
        
        /// <summary>
        /// Negation and scaling return new Price objects and leave the operand unchanged; 50 Money
        /// * 3 gives 150 Money.
        /// </summary>
        public static Price operator -(Price x)
        {
            return new Price{Type = x.Type, Value = -x.Value};
        }

        public static Price operator *(Price x, int y)
        {
            return new Price{Type = x.Type, Value = x.Value * y};
        }

        public static Price operator *(int x, Price y)
        {
            return new Price{Type = y.Type, Value = y.Value * x};
        }
    }
}
