/*
 * Supplies a sprite per currency Param from a ScriptableObject asset loaded lazily from Resources
 * at Params/MoneyIconList. The first Instance access loads the asset and builds a lookup
 * dictionary from ResourceIcons, which GetIcon reads.
 */
using System.Collections.Generic;
using UnityEngine;

namespace PlayerInfo
{
	[System.Serializable]
	public class MoneyIcon
	{
		public Money.Param Type;

		public Sprite Icon;
	}

	[CreateAssetMenu(fileName="Assets/Resources/Params/MoneyIconList", menuName="GameConfigs/PlayerInfo/MoneyIconList", order=1)]
	public class MoneyIconList : ScriptableObject 
	{
		public ResourceIcon[] ResourceIcons;

        Dictionary<Money.Param, Sprite> icons;

        private static MoneyIconList instance;

        public static MoneyIconList Instance
        {
            get
            {
                if (instance != null) return instance;

                instance = Resources.Load<MoneyIconList>("Params/MoneyIconList");
                // Runs once per load. A duplicate ResourceType makes Dictionary.Add throw, and a
                // Param absent from the list makes GetIcon throw KeyNotFoundException.
                instance.FillIcons();
                return instance;
            }
        }

        private void FillIcons()
        {
            icons = new Dictionary<Money.Param, Sprite>();
            for (int i = 0; i < ResourceIcons.Length; i++) {
                icons.Add(ResourceIcons[i].ResourceType, ResourceIcons[i].Icon);
            }
        }
        
		public static Sprite GetIcon(Money.Param type)
		{
            return Instance.icons[type];
		}
	}
	
	[System.Serializable]
	public class ResourceIcon
	{
		public Sprite Icon;

        public Money.Param ResourceType;
	}
}
