using System.Collections.Generic;
using UnityEngine;

namespace Game.AI {
    /// <summary>
    /// Random bot names, each given once per match until Reset; when all are used a number is
    /// added to keep them different.
    /// </summary>
    public static class BotNames {
        static readonly string[] names = {
            "Ironclad", "Rustbucket", "Viper", "Nomad", "Bulldog", "Hammer", "Ghost", "Falcon",
            "Grizzly", "Sparky", "Tempest", "Bishop", "Kodiak", "Maverick", "Cobalt", "Razor",
            "Juggernaut", "Lynx", "Badger", "Outlaw" };

        static readonly HashSet<string> used = new HashSet<string>();

        public static void Reset()
        {
            used.Clear();
        }

        public static string GetName()
        {
            var free = new List<string>();
            for (int i = 0; i < names.Length; i++)
                if (!used.Contains(names[i]))
                    free.Add(names[i]);
            string name;
            if (free.Count > 0)
                name = free[Random.Range(0, free.Count)];
            else
            {
                int n = 2;
                do name = names[Random.Range(0, names.Length)] + n++; while (used.Contains(name));
            }
            used.Add(name);
            return name;
        }
    }
}
