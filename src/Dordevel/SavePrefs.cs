/*
 * Keeps every saved value in one in-memory dictionary that Init fills from a single PlayerPrefs
 * string and Save writes back as a hex string of the serialized dictionary. Init has to run first,
 * because every other member reads the data dictionary or preferences, which stay null until then.
 * Setters and DeleteKey change only memory and bump a long version counter, and nothing reaches
 * PlayerPrefs until Save. With useCrypto, the key is replaced by its SHA256 hash when
 * UseCryptoToKeys is on, and the value is stored as encrypted serialized bytes, so a value must be
 * read with the same useCrypto flag it was written with.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Dordevel.Crypto;

namespace Dordevel
{
    /// <summary>Класс, для сохранения и загрузки с шифрованием данных</summary>
    public static class SavePrefs
    {
        /// <summary>
        /// Optional asset that Init reads from Resources at Dordevel/SavePreferences; when it is
        /// absent, default Preferences are used.
        /// </summary>
        [CreateAssetMenu(fileName = "Assets/Resources/Dordevel/SavePreferences", menuName = "Dordevel/Config/SavePreferences", order = 1)]
        public class PreferencesSO : ScriptableObject
        {
            public Preferences Preferences;
        }


        [Serializable]
        public class Preferences
        {
            /// <summary>
            /// Name of the single PlayerPrefs entry that holds the whole serialized dictionary.
            /// </summary>
            public string PlayerPrefsKey = "SavePrefsData";
            /// <summary>
            /// Dictionary key of the long change counter read by Version.
            /// </summary>
            public string VersionKey = "version";
            /// <summary>
            /// Dictionary key seeded with int 0 whenever the store is created fresh or reset.
            /// </summary>
            public string GlobalVersionKey = "globalversion";
            /// <summary>
            /// When true, keys passed with useCrypto are replaced by their SHA256 hash; values are
            /// encrypted for useCrypto either way.
            /// </summary>
            public bool UseCryptoToKeys = true;
        }
        private static Preferences preferences;

        /// <summary>Основной словарь с данными</summary>
        private static Dictionary<string, object> data = null;

        /// <summary>Проверка на инициализацию</summary>
        private static bool initialized = false;
        /// <summary>Проверка на инициализацию</summary>
        public static bool Initialized { get { return initialized; } }



        /// <summary>Инициализация словаря, загрузка данных из PlayerPrefs</summary>
        public static void Init()
        {
            // Later calls return here, so preferences and stored data are read only once per run.
            if (initialized == true) return;

            PreferencesSO preferencesSO = Resources.Load<PreferencesSO>("Dordevel/SavePreferences");
            if (preferencesSO != null)
            {
                preferences = preferencesSO.Preferences;
            }
            else 
            {
                preferences = new Preferences();
            }

            // Если есть какие-то сохранения
            if (PlayerPrefs.HasKey(preferences.PlayerPrefsKey))
            {
                // Any failure while reading, hex-decoding or deserializing is swallowed and leaves
                // data null, so an unreadable save is replaced by an empty store below and
                // overwritten at the next Save.
                try
                {
                    // Пытаемся получить данные из PlayerPrefs
                    data = Crypto.Crypto.DeserializeFromBytes<Dictionary<string, object>>(Crypto.Crypto.ConvertFromHex(PlayerPrefs.GetString(preferences.PlayerPrefsKey)));
                }
                catch (Exception) { }
            }

            // Если данных нет, создаем новый словарь и ключи
            if (data == null)
            {
                // A fresh store starts with the version counter as long 0L, which the (long) cast
                // in Version depends on, and the global version as int 0.
                data = new Dictionary<string, object>();
                if(!data.ContainsKey(preferences.GlobalVersionKey)) data.Add(preferences.GlobalVersionKey, 0);
                if(!data.ContainsKey(preferences.VersionKey)) data.Add(preferences.VersionKey, 0L);
            }
            initialized = true;
        }


        /// <summary>Сохранить данные в PlayerPrefs</summary>
        public static void Save()
        {
            // Serializes the whole dictionary, hashed keys and encrypted byte values included, and
            // hex-encodes it so it fits in a single PlayerPrefs string.
            string value = Crypto.Crypto.ConvertToHex(Crypto.Crypto.SerializeToBytes(data));
            PlayerPrefs.SetString(preferences.PlayerPrefsKey, value);
        }


        /// <summary>Получить текущую версию сейвов</summary>
        public static long Version { get { return (long)data[preferences.VersionKey]; } }


        /// <summary>Удалить все данные</summary>
        public static void DeleteAll()
        {
            // Clears memory and then every PlayerPrefs key, not only PlayerPrefsKey, and reseeds
            // both version entries at 0; the empty state is written back only at the next Save.
            data.Clear();
            PlayerPrefs.DeleteAll();

            data.Add(preferences.VersionKey, 0L);
            data.Add(preferences.GlobalVersionKey, 0);
        }


        /// <summary>Удалить ключ</summary>
        public static void DeleteKey(string key, bool useCrypto)
        {
            string nameKey = key;
            // Here useCrypto only decides whether the key is hashed, so it must match the flag
            // used when the key was written.
            if (useCrypto && preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

            if (data.ContainsKey(nameKey)) data.Remove(nameKey);
            // The counter is bumped even when the key was absent.
            VersionIncr();
        }


        /// <summary>Проверить, есть ли такой ключ</summary>
        public static bool HasKey(string key, bool useCrypto = false)
        {
            // Defaults to useCrypto false, so a key written with useCrypto while UseCryptoToKeys
            // is on is found only when true is passed here.
            string nameKey = key;
            if (useCrypto && preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);
            if (data.ContainsKey(nameKey)) return true;
            return false;
        }


        /// <summary>Получить значение float по ключу</summary>
        public static float GetFloat(string key, float defaultValue = 0f, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                // Plain values are stored boxed, and unboxing needs the exact type, so a key
                // written by SetInt or Set<T> throws InvalidCastException here.
                if (data.ContainsKey(key)) return (float)data[key];
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                // Encrypted path: hash the key, decrypt the stored byte[], then deserialize. For
                // example, SetFloat("speed", 1.5f, true) followed by GetFloat("speed", 0f, true)
                // returns 1.5f.
                if (data.ContainsKey(nameKey)) return Crypto.Crypto.DeserializeFromBytes<float>(Crypto.Crypto.Decrypt((byte[])data[nameKey]));
            }
            // A missing key returns defaultValue and adds no entry.
            return defaultValue;
        }


        /// <summary>Получить значение int по ключу</summary>
        public static int GetInt(string key, int defaultValue = 0, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                // Same exact-type rule as GetFloat: only a value stored by SetInt without crypto
                // unboxes here.
                if (data.ContainsKey(key)) return (int)data[key];
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                if (data.ContainsKey(nameKey)) return Crypto.Crypto.DeserializeFromBytes<int>(Crypto.Crypto.Decrypt((byte[])data[nameKey]));
            }
            return defaultValue;
        }


        /// <summary>Получить значение string по ключу</summary>
        public static string GetString(string key, string defaultValue = "", bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                // Returns the stored reference as it is; a value written with crypto is a byte[]
                // and fails this cast.
                if (data.ContainsKey(key)) return (string)data[key];
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                if (data.ContainsKey(nameKey)) return Crypto.Crypto.DeserializeFromBytes<string>(Crypto.Crypto.Decrypt((byte[])data[nameKey]));
            }
            return defaultValue;
        }


        /// <summary>Получить значение произвольного сериализуемого типа по ключу</summary>
        public static T Get<T>(string key, T defaultValue, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                // Unlike the typed getters, even the plain path expects serialized bytes, so
                // Get<T> reads only what Set<T> wrote.
                if (data.ContainsKey(key)) return Crypto.Crypto.DeserializeFromBytes<T>((byte[])data[key]);
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                if (data.ContainsKey(nameKey)) return Crypto.Crypto.DeserializeFromBytes<T>(Crypto.Crypto.Decrypt((byte[])data[nameKey]));
            }
            return defaultValue;
        }


        /// <summary>Установить значение float по ключу</summary>
        public static void SetFloat(string key, float value, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                // The plain path boxes the float itself, so it can only be read back by GetFloat
                // without crypto.
                if (data.ContainsKey(key) == false) data.Add(key, value);
                else data[key] = value;
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                // Stores Encrypt(SerializeToBytes(value)) under the possibly hashed key, the exact
                // reverse of the crypto path in GetFloat.
                if (data.ContainsKey(nameKey) == false) data.Add(nameKey, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<float>(value)));
                else data[nameKey] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<float>(value));
            }
            // Every setter bumps the version once per call, even when the value is unchanged; the
            // change is still only in memory.
            VersionIncr();
        }


        /// <summary>Установить значение int по ключу</summary>
        public static void SetInt(string key, int value, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                if (data.ContainsKey(key) == false) data.Add(key, value);
                else data[key] = value;
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                if (data.ContainsKey(nameKey) == false) data.Add(nameKey, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<int>(value)));
                else data[nameKey] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<int>(value));
            }
            VersionIncr();
        }


        /// <summary>Установить значение string по ключу</summary>
        public static void SetString(string key, string value, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                if (data.ContainsKey(key) == false) data.Add(key, value);
                else data[key] = value;
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                if (data.ContainsKey(nameKey) == false) data.Add(nameKey, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<string>(value)));
                else data[nameKey] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<string>(value));
            }
            VersionIncr();
        }


        /// <summary>Установить значение произвольного сериализуемого типа по ключу</summary>
        public static void Set<T>(string key, T value, bool useCrypto = false)
        {
            if (useCrypto == false)
            {
                // The plain path still serializes to bytes, which is what Get<T> expects;
                // PlayerStatistics stores its int arrays this way.
                if (data.ContainsKey(key) == false) data.Add(key, Crypto.Crypto.SerializeToBytes<T>(value));
                else data[key] = Crypto.Crypto.SerializeToBytes<T>(value);
            }
            else
            {
                string nameKey = key;
                if (preferences.UseCryptoToKeys) nameKey = Crypto.Crypto.SHA256(key);

                if (data.ContainsKey(nameKey) == false) data.Add(nameKey, Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<T>(value)));
                else data[nameKey] = Crypto.Crypto.Encrypt(Crypto.Crypto.SerializeToBytes<T>(value));
            }
            VersionIncr();
        }


        /// <summary>Увеличить версию</summary>
        private static void VersionIncr()
        {
            // Reads the long through Version and stores the result as a long again, so 0L becomes
            // 1L and the cast in Version keeps working.
            data[preferences.VersionKey] = Version + 1;
        }
    }
}
