using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Default.Utils;
using Game.Tank;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// ScriptableObject holding the card configs (one list per card type), rarity frames and
    /// multipliers, upgrade prices and parameter icons; values are overwritten in memory from the
    /// published table like WeaponList. Card order is by ID.
    /// </summary>
    [CreateAssetMenu(fileName = "Assets/Resources/CardList", menuName = "GameConfigs/Base/CardList", order = 1)]
    public class CardList : ScriptableObject
    {
        private const string googleDocsUrl = "https://docs.google.com/spreadsheets/d/e/SPREADSHEET_ID/pub?gid=1&single=true&output=tsv";

        private static CardList instance;

        public List<ChassisCardBase> chassis;
        public List<TowerCardBase> towers;
        public List<WeaponCardBase> weapons;
        public List<ActionWeaponCardBase> actionWeapons;
        public List<PassiveCardBase> passives;
        public string Version;

        /// <summary>Frame sprite per rarity, indexed by (int)CardRare.</summary>
        public Sprite[] CardFields;
        /// <summary>Values and power factor per rarity, indexed by (int)CardRare.</summary>
        public float[] RareMultipliers;
        /// <summary>Money price to go from level L to L+1 at index L-1; past the end it grows by the last step.</summary>
        public float[] UpgradePrices;
        public ParamIcon[] ParamIcons;

        [Serializable]
        public class ParamIcon
        {
            public TankParams.ParamType Type;
            public Sprite Icon;
        }

        private static System.Action onLoadEnd;
        private static CardBase[] allCards;
        private static Dictionary<int, CardBase> byId;
        private static Dictionary<string, CardBase> byName;

        private static CardList Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = Resources.Load<CardList>("CardList");
                    if (instance != null) instance.FillDictionaries();
                }
                return instance;
            }
        }

        /// <summary>Queues the download; onLoadEnd is called exactly once, also on failure.</summary>
        public static void LoadFromGD(System.Action onLoadEnd)
        {
            CardList.onLoadEnd = onLoadEnd;
            if (Instance == null)
                Debug.Log("CardList asset is missing");
            GoogleDocsLoader.Load(googleDocsUrl, Parser);
        }

        private void FillDictionaries()
        {
            allCards = chassis.Cast<CardBase>().Concat(towers).Concat(weapons).Concat(actionWeapons).Concat(passives)
                .OrderBy(c => c.ID).ToArray();
            byId = new Dictionary<int, CardBase>();
            byName = new Dictionary<string, CardBase>();
            foreach (var card in allCards)
            {
                byId.Add(card.ID, card);
                byName[card.Name] = card;
            }
        }

        public static CardBase GetCard(int id)
        {
            CardBase card;
            return Instance != null && byId.TryGetValue(id, out card) ? card : null;
        }

        /// <summary>Null for an unknown name.</summary>
        public static CardBase GetCard(string name)
        {
            CardBase card;
            return Instance != null && name != null && byName.TryGetValue(name, out card) ? card : null;
        }

        public static CardBase[] GetAllCards()
        {
            return Instance != null ? (CardBase[])allCards.Clone() : new CardBase[0];
        }

        /// <summary>Names in CardList order (by ID).</summary>
        public static string[] GetCardNames()
        {
            return GetAllCards().Select(c => c.Name).ToArray();
        }

        public static Sprite GetCardField(CardBase.CardRare rare)
        {
            var fields = Instance.CardFields;
            return (int)rare < fields.Length ? fields[(int)rare] : null;
        }

        public static float GetRareMultiplier(CardBase.CardRare rare)
        {
            var multipliers = Instance.RareMultipliers;
            return (int)rare < multipliers.Length ? multipliers[(int)rare] : 1f;
        }

        public static int GetUpgradePrice(int level)
        {
            return (int)Math.Round(CardBase.LevelValue(Instance.UpgradePrices, level));
        }

        public static Sprite GetParamIcon(TankParams.ParamType type)
        {
            foreach (var icon in Instance.ParamIcons)
                if (icon.Type == type) return icon.Icon;
            return null;
        }

        /// <summary>
        /// Applies the table: a "Version" row (older than the local Version: the whole table is
        /// ignored), the global rows "RareMultiplier" and "UpgradePrice", and blocks of rows that start
        /// with "ID" and set Name, Description, Rare (rarity names), Power, WeaponID, ActionWeaponID or a
        /// parameter row named by its ParamType; value rows hold one value per level. An empty row ends
        /// a block. Null text (no answer) keeps the local values.
        /// </summary>
        private static void Parser(string handlerText)
        {
            try
            {
                var rows = Sheet.Rows(handlerText);
                if (rows != null)
                {
                    string version = Sheet.Version(rows, instance.Version);
                    CardBase card = null;
                    foreach (var row in rows)
                    {
                        if (row[0] == string.Empty)
                        {
                            card = null;
                            continue;
                        }

                        switch (row[0])
                        {
                            case "RareMultiplier": instance.RareMultipliers = GoogleDocsLoader.GetFloatValuesFromRow(row); break;
                            case "UpgradePrice": instance.UpgradePrices = GoogleDocsLoader.GetFloatValuesFromRow(row); break;
                            case "ID":
                                if (!byId.TryGetValue(Sheet.Int(row[1]), out card)) card = null;
                                break;
                            case "Name": if (card != null) card.Name = row[1]; break;
                            case "Description": if (card != null) card.Description = row[1]; break;
                            case "Power": if (card != null) card.Power = GoogleDocsLoader.GetFloatValuesFromRow(row); break;
                            case "Rare":
                                if (card != null)
                                    card.AvailableRare = row.Skip(1).Where(r => r != string.Empty)
                                        .Select(r => (CardBase.CardRare)Enum.Parse(typeof(CardBase.CardRare), r)).ToArray();
                                break;
                            case "WeaponID": if (card is WeaponCardBase weapon) weapon.WeaponID = Sheet.Int(row[1]); break;
                            case "ActionWeaponID": if (card is ActionWeaponCardBase action) action.ActionWeaponID = Sheet.Int(row[1]); break;
                            default:
                                if (card != null && Enum.GetNames(typeof(TankParams.ParamType)).Contains(row[0]))
                                    SetParam(card, (TankParams.ParamType)Enum.Parse(typeof(TankParams.ParamType), row[0]), GoogleDocsLoader.GetFloatValuesFromRow(row));
                                break;
                        }
                    }
                    instance.Version = version;
                }
            }
            catch (Exception)
            {
            }

            if (instance != null) instance.FillDictionaries();
            var callback = onLoadEnd;
            onLoadEnd = null;
            if (callback != null) callback.Invoke();
        }

        private static void SetParam(CardBase card, TankParams.ParamType type, float[] levels)
        {
            var list = (card.Params ?? new CardBase.CardParam[0]).ToList();
            var param = list.FirstOrDefault(p => p.Type == type);
            if (param == null)
            {
                param = new CardBase.CardParam { Type = type };
                list.Add(param);
            }
            param.Levels = levels;
            card.Params = list.ToArray();
        }
    }

    /// <summary>
    /// Row helpers for the published tables (tab-separated, trailing '\r' dropped).
    /// </summary>
    internal static class Sheet
    {
        /// <summary>Rows split into cells; every row has at least two cells. Null for null text.</summary>
        public static string[][] Rows(string text)
        {
            if (text == null) return null;
            return text.Split('\n').Select(r => r.TrimEnd('\r').Split('\t')).Select(r => r.Length < 2 ? new[] { r[0], string.Empty } : r).ToArray();
        }

        /// <summary>The table's version ("0" when missing or empty); throws when it is older than local.</summary>
        public static string Version(string[][] rows, string local)
        {
            string version = "0";
            var row = rows.FirstOrDefault(r => r[0].ToLower() == "version");
            if (row != null && row[1] != string.Empty) version = row[1];
            if (Float(version) < Float(string.IsNullOrEmpty(local) ? "0" : local))
                throw new ArgumentException("version from GD is not correct");
            return version;
        }

        public static float Float(string value)
        {
            return Convert.ToSingle(value.Replace(',', '.'), CultureInfo.InvariantCulture);
        }

        public static int Int(string value)
        {
            return Convert.ToInt32(value, CultureInfo.InvariantCulture);
        }
    }
}
