using System;
using UnityEngine;

namespace Dordevel
{
    /// <summary>The string table asset read by Localizator: key/text pairs for each language.</summary>
    [CreateAssetMenu(fileName = "Assets/Resources/Localization", menuName = "Dordevel/Config/Localization", order = 1)]
    public class LocalizationTable : ScriptableObject
    {
        public Language[] Languages;

        [Serializable]
        public class Language
        {
            public string Name;
            public Entry[] Strings;
        }

        [Serializable]
        public class Entry
        {
            public string Key;
            public string Value;
        }
    }
}
