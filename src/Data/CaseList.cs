using System;
using System.Collections.Generic;
using System.Linq;
using Default.Utils;
using UnityEngine;

namespace Data
{
    /// <summary>
    /// ScriptableObject holding the case configs; values are overwritten in memory from the published
    /// table like WeaponList. Case 0 is the battle-win case, case 1 the level-up case (no timer).
    /// </summary>
    [CreateAssetMenu(fileName = "Assets/Resources/CaseList", menuName = "GameConfigs/Base/CaseList", order = 1)]
    public class CaseList : ScriptableObject
    {
        private const string googleDocsUrl = "https://docs.google.com/spreadsheets/d/e/SPREADSHEET_ID/pub?gid=2&single=true&output=tsv";

        private static CaseList instance;

        public List<Case> cases;
        public string Version;

        private static System.Action onLoadEnd;

        private static CaseList Instance
        {
            get
            {
                if (instance == null)
                    instance = Resources.Load<CaseList>("CaseList");
                return instance;
            }
        }

        /// <summary>Queues the download; onLoadEnd is called exactly once, also on failure.</summary>
        public static void LoadFromGD(System.Action onLoadEnd)
        {
            CaseList.onLoadEnd = onLoadEnd;
            if (Instance == null)
                Debug.Log("CaseList asset is missing");
            GoogleDocsLoader.Load(googleDocsUrl, Parser);
        }

        /// <summary>Null for an unknown id.</summary>
        public static Case GetCase(int id)
        {
            return Instance == null ? null : instance.cases.FirstOrDefault(c => c.ID == id);
        }

        /// <summary>Null for an unknown name.</summary>
        public static Case GetCase(string name)
        {
            return Instance == null ? null : instance.cases.FirstOrDefault(c => c.Name == name);
        }

        /// <summary>
        /// Applies the table: a "Version" row (older than the local Version: the whole table is
        /// ignored) and blocks of rows that start with "ID" and set Name, TimeToOpen (seconds) or a
        /// resource drop named by its Money.Param with min and max. An empty row ends a block. Null
        /// text (no answer) keeps the local values.
        /// </summary>
        private static void Parser(string handlerText)
        {
            try
            {
                var rows = Sheet.Rows(handlerText);
                if (rows != null)
                {
                    string version = Sheet.Version(rows, instance.Version);
                    Case @case = null;
                    foreach (var row in rows)
                    {
                        if (row[0] == string.Empty)
                        {
                            @case = null;
                            continue;
                        }

                        switch (row[0])
                        {
                            case "ID": @case = GetCase(Sheet.Int(row[1])); break;
                            case "Name": if (@case != null) @case.Name = row[1]; break;
                            case "TimeToOpen": if (@case != null) @case.TimeToOpen = Sheet.Float(row[1]); break;
                            default:
                                if (@case != null && Enum.GetNames(typeof(PlayerInfo.Money.Param)).Contains(row[0]))
                                    SetResource(@case, (PlayerInfo.Money.Param)Enum.Parse(typeof(PlayerInfo.Money.Param), row[0]), GoogleDocsLoader.GetIntValuesFromRow(row));
                                break;
                        }
                    }
                    instance.Version = version;
                }
            }
            catch (Exception)
            {
            }

            var callback = onLoadEnd;
            onLoadEnd = null;
            if (callback != null) callback.Invoke();
        }

        private static void SetResource(Case @case, PlayerInfo.Money.Param type, int[] values)
        {
            var list = (@case.Resourses ?? new Case.ResourceDrop[0]).ToList();
            var drop = list.FirstOrDefault(r => r.Type == type);
            if (drop == null)
            {
                drop = new Case.ResourceDrop { Type = type };
                list.Add(drop);
            }
            drop.MinCount = values.Length > 0 ? values[0] : 0;
            drop.MaxCount = values.Length > 1 ? values[1] : drop.MinCount + 1;
            @case.Resourses = list.ToArray();
        }
    }
}
