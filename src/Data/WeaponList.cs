/*
 * Holds weapon, shield, mine and heal-spot configs in an asset from Resources and lets a remote
 * tab-separated table overwrite their values in place. Init loads the asset once and builds the
 * two ID lookups read by GetWeapon and GetActionWeapon; LoadFromGD stores a callback, makes sure
 * the asset is loaded and queues a download whose text reaches Parser. Parser checks the version
 * row, then walks the rows in blocks: a Type row sets the kind, an ID row picks an existing object
 * and later rows set its fields. LoadEnd rebuilds the lookups and fires the callback whether the
 * parse succeeded, threw or got no text.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Default.Utils;
using Weapons;

namespace Data
{
    [CreateAssetMenu(fileName = "Assets/Resources/WeaponList", menuName = "GameConfigs/Base/WeaponList", order = 1)]
    public class WeaponList : ScriptableObject
    {
        private const string googleDocsUrl = "https://docs.google.com/spreadsheets/d/e/SPREADSHEET_ID/pub?gid=0&single=true&output=tsv";

        /// <summary>
        /// Lazily loaded from Resources by Init, which LoadFromGD also calls, whichever runs first.
        /// </summary>
        private static WeaponList instance;
        /// <summary>
        /// The parser changes these objects in place and never adds or removes entries, so a table
        /// ID missing from the asset is ignored.
        /// </summary>
        public List<Weapon> items;
        public List<Shield> shields;
        public List<Mine> mines;
        public List<HealSpot> healSpots;
        /// <summary>
        /// Read as a number against the table's version row, and replaced by that row's text only
        /// after a parse that finishes without throwing.
        /// </summary>
        public string Version;

        /// <summary>
        /// One slot for all loads: a second LoadFromGD before the first finishes replaces the
        /// callback, and LoadEnd calls whatever is stored at most once.
        /// </summary>
        private static System.Action onLoadEnd = null;

        private static Dictionary<int, Weapon> itemsDictionary;
        /// <summary>
        /// Shields, mines and heal spots share one ID space here, so Add throws if two of them
        /// share an ID, as it does for two weapons.
        /// </summary>
        private static Dictionary<int, ActionWeapon> actionItemsDictionary;

        /// <summary>
        /// Returns at once after the first load, which is why both getters can call it on every
        /// lookup.
        /// </summary>
        public static void Init()
        {
            if (instance != null)
                return;

            // Expects an asset named WeaponList directly inside a Resources folder.
            instance = Resources.Load<WeaponList>("WeaponList");
            // FillDictionaries is an instance method, but it reads the static instance's lists and
            // writes the static dictionaries.
            instance.FillDictionaries();
        }

        /// <summary>
        /// Init runs before the download is queued, so Parser and LoadEnd have the asset to edit.
        /// </summary>
        public static void LoadFromGD(System.Action onLoadEnd)
        {
            WeaponList.onLoadEnd = onLoadEnd;

            if (instance == null)
                Init();

            // The loader calls Parser with the response text, or with null after an error or a
            // five-second timeout.
            GoogleDocsLoader.Load(googleDocsUrl, Parser);
        }

        /// <summary>
        /// Rebuilds both lookups from scratch, so running it again after a parse does not hit
        /// duplicate keys left from the previous fill.
        /// </summary>
        private void FillDictionaries()
        {
            itemsDictionary = new Dictionary<int, Weapon>();
            for (int i = 0; i < instance.items.Count; i++)
                itemsDictionary.Add(instance.items[i].ID, instance.items[i]);
            

            actionItemsDictionary = new Dictionary<int, ActionWeapon>();
            for (int i = 0; i < instance.shields.Count; i++)
                actionItemsDictionary.Add(instance.shields[i].ID, instance.shields[i]);

            for (int i = 0; i < instance.mines.Count; i++)
                actionItemsDictionary.Add(instance.mines[i].ID, instance.mines[i]);

            for (int i = 0; i < instance.healSpots.Count; i++)
                actionItemsDictionary.Add(instance.healSpots[i].ID, instance.healSpots[i]);
        }

        /// <summary>
        /// Returns null for an unknown ID instead of throwing.
        /// </summary>
        public static Weapon GetWeapon(int id)
        {
            Init();
            if (!itemsDictionary.ContainsKey(id))
                return null;

            return itemsDictionary[id];
        }

        public static ActionWeapon GetActionWeapon(int id)
        {
            Init();
            if (!actionItemsDictionary.ContainsKey(id))
                return null;

            return actionItemsDictionary[id];
        }

        /// <summary>
        /// Any exception inside the try ends the parse early but still reaches LoadEnd, so callers
        /// waiting on the load still continue.
        /// </summary>
        private static void Parser(string handlerText)
        {
            // Null means the download failed; the asset keeps its current values and the caller
            // still gets its callback.
            if (handlerText == null)
            {   // FAIL
                LoadEnd();
                return;
            }

            try
            {
                // Splitting on '\n' alone leaves a trailing '\r' on the last cell of each row when
                // the text uses CRLF line ends, which is why cells are compared against '\r' or
                // have it removed below.
                var rows = handlerText.Split('\n');

                // get info
                string version = "0";
                // The first pass looks only for the first row whose first cell reads version in
                // any letter case and takes its second cell; a missing, blank or lone '\r' value
                // leaves "0".
                for (int i = 0; i < rows.Length; i++)
                {
                    var row = rows[i].Split('\t');
                    if (row.Length < 1 || string.IsNullOrEmpty(row[0]))
                        continue;

                    if (row[0].ToLower() == "version")
                    {
                        if (row.Length < 2 || string.IsNullOrEmpty(row[1]) || row[1] == '\r'.ToString())
                            break;

                        version = row[1];
                        break;
                    }
                }

                // Rejects a table older than the local config. Numbers are read by Sheet.Float,
                // whatever the device culture. Example: remote "2" against local "3" throws, so no
                // values are applied.
                if (version == null || Sheet.Float(version) < Sheet.Float(instance.Version))
                    throw new ArgumentException("version from GD is not correct");

                // read table
                string type = string.Empty;
                // These carry the current block's target and kind from row to row; ID rows replace
                // the targets and blank rows clear all of them.
                Weapon weapon = null;
                ActionWeapon actionWeapon = null;
                ActionWeapon.ActionWeaponType actionWeaponType = ActionWeapon.ActionWeaponType.None;

                for (int i = 0; i < rows.Length; i++)
                {
                    var row = rows[i].Split('\t');
                    // A row with an empty first cell ends a block, so field rows after it are
                    // ignored until a new ID row picks a target.
                    if (row.Length < 1 || string.IsNullOrEmpty(row[0]))
                    {
                        // skip empty rows
                        weapon = null;
                        actionWeapon = null;
                        type = string.Empty;
                        actionWeaponType = ActionWeapon.ActionWeaponType.None;
                        continue;
                    }

                    // The first cell names the field; names not listed have no effect, and a
                    // listed name with no second cell throws, ending the parse.
                    switch (row[0])
                    {
                        // Only Shield, Mine and HealSpot change actionWeaponType; Weapon or any
                        // other value keeps the previous kind, while the ID case tests the type
                        // string itself.
                        case "Type":
                            type = row[1].Replace('\r'.ToString(), string.Empty);

                            switch (type)
                            {
                                case "Shield":
                                    actionWeaponType = ActionWeapon.ActionWeaponType.Shield;
                                    break;
                                case "Mine":
                                    actionWeaponType = ActionWeapon.ActionWeaponType.Mine;
                                    break;
                                case "HealSpot":
                                    actionWeaponType = ActionWeapon.ActionWeaponType.Healspot;
                                    break;
                            }

                            break;
                        case "ID":
                            weapon = null;
                            actionWeapon = null;
                            // Convert.ToInt32 accepts the trailing '\r' as white space; a cell
                            // that is not an integer throws and ends the parse.
                            int id = Convert.ToInt32(row[1]);
                            // An empty or non-Weapon type, as when an ID row comes before any Type
                            // row in its block, searches shields, then mines, then heal spots, and
                            // the first match wins.
                            if (type == "Weapon")
                            {
                                // weapons
                                for (int j = 0; j < instance.items.Count; j++)
                                    if (instance.items[j].ID == id)
                                    {
                                        weapon = instance.items[j];
                                        break;
                                    }
                            }
                            else
                            {
                                // shields & mines & healspots
                                for (int j = 0; j < instance.shields.Count; j++)
                                    if (instance.shields[j].ID == id)
                                    {
                                        actionWeapon = instance.shields[j];
                                        break;
                                    }

                                // This break leaves the switch, not a loop, so the mine and
                                // heal-spot searches are skipped once a shield matched.
                                if (actionWeapon != null) break;

                                for (int j = 0; j < instance.mines.Count; j++)
                                    if (instance.mines[j].ID == id)
                                    {
                                        actionWeapon = instance.mines[j];
                                        break;
                                    }

                                if (actionWeapon != null) break;

                                for (int j = 0; j < instance.healSpots.Count; j++)
                                    if (instance.healSpots[j].ID == id)
                                    {
                                        actionWeapon = instance.healSpots[j];
                                        break;
                                    }
                            }

                            break;
                        // Names are kept as text, so the trailing '\r' is stripped here.
                        case "Name":
                            if (weapon != null)
                                weapon.Name = row[1].Replace('\r'.ToString(), string.Empty);
                            else          if (actionWeapon != null)
                                actionWeapon.Name = row[1].Replace('\r'.ToString(), string.Empty);

                            break;
                        // This and the other weapon-only fields below are ignored while the
                        // block's target is a shield, mine or heal spot.
                        case "BaseDamage":
                            if (weapon != null)
                                weapon.BaseDamage = Sheet.Float(row[1]);
                            break;
                        case "MinScatter":
                            if (weapon != null)
                                weapon.MinScatter = Sheet.Float(row[1]);
                            break;
                        case "MaxScatter":
                            if (weapon != null)
                                weapon.MaxScatter = Sheet.Float(row[1]);
                            break;
                        case "AimDelay":
                            if (weapon != null)
                                weapon.AimDelay = Sheet.Float(row[1]);
                            break;
                        case "BaseSpeed":
                            if (weapon != null)
                                weapon.BaseSpeed = Sheet.Float(row[1]);
                            break;
                        case "InvisibleDelay":
                            if (weapon != null)
                                weapon.InvisibleDelay = Sheet.Float(row[1]);
                            else if (actionWeapon != null)
                                actionWeapon.InvisibleDelay = Sheet.Float(row[1]);
                            break;
                        case "UseDelay":
                            if (actionWeapon != null)
                                actionWeapon.UseDelay = Sheet.Float(row[1]);
                            break;
                        // actionWeaponType must match the list the ID was found in: on a mismatch
                        // the as-cast gives null and the assignment throws, ending the parse, and
                        // for None nothing is set.
                        case "Health":
                            if (actionWeapon != null)
                            {
                                switch (actionWeaponType)
                                {
                                    case ActionWeapon.ActionWeaponType.Shield:
                                        (actionWeapon as Shield).Health = Sheet.Float(row[1]);
                                        break;
                                    case ActionWeapon.ActionWeaponType.Mine:
                                        (actionWeapon as Mine).Health = Sheet.Float(row[1]);
                                        break;
                                    case ActionWeapon.ActionWeaponType.Healspot:
                                        (actionWeapon as HealSpot).Health = Sheet.Float(row[1]);
                                        break;
                                }
                            }
                            break;
                        case "Time":
                            if (actionWeapon != null)
                            {
                                switch (actionWeaponType)
                                {
                                    case ActionWeapon.ActionWeaponType.Shield:
                                        (actionWeapon as Shield).Time = Sheet.Float(row[1]);
                                        break;
                                    case ActionWeapon.ActionWeaponType.Mine:
                                        (actionWeapon as Mine).Time = Sheet.Float(row[1]);
                                        break;
                                    case ActionWeapon.ActionWeaponType.Healspot:
                                        (actionWeapon as HealSpot).Time = Sheet.Float(row[1]);
                                        break;
                                }
                            }
                            break;
                        // Only mines take Damage; the row is ignored for shields and heal spots.
                        case "Damage":
                            if (actionWeapon != null)
                            {
                                if (actionWeaponType == ActionWeapon.ActionWeaponType.Mine)
                                    (actionWeapon as Mine).Damage = Sheet.Float(row[1]);
                            }
                            break;
                        case "HealPerSecond":
                            if (actionWeapon != null)
                            {
                                if (actionWeaponType == ActionWeapon.ActionWeaponType.Healspot)
                                    (actionWeapon as HealSpot).HealPerSecond = Sheet.Float(row[1]);
                            }
                            break;
                        // Range applies to weapons and heal spots; shields and mines ignore it.
                        case "Range":
                            if (weapon != null)
                                weapon.Range = Sheet.Float(row[1]);
                            else if (actionWeapon != null)
                            {
                                if (actionWeaponType == ActionWeapon.ActionWeaponType.Healspot)
                                    (actionWeapon as HealSpot).Range = Sheet.Float(row[1]);
                            }
                            break;
                        case "ExplosionRange":
                            if (weapon != null)
                                weapon.ExplosionRange = Sheet.Float(row[1]);
                            break;
                    }
                }

                // Reached only when no row threw, so a partial table never moves Version forward,
                // though fields set before the failing row stay changed.
                instance.Version = version;
            }
            catch (Exception)
            {
            }

            LoadEnd();
        }

        /// <summary>
        /// Rebuilds the lookups from the current lists before waking the caller, so lookups made
        /// inside the callback see the loaded state.
        /// </summary>
        private static void LoadEnd()
        {
            instance.FillDictionaries();
            if (onLoadEnd != null)
            {
                // Cleared before the call, so a load that the callback starts keeps its own.
                var callback = onLoadEnd;
                onLoadEnd = null;
                callback.Invoke();
            }
        }
    }
}
