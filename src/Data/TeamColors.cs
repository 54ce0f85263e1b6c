/*
 * Builds one material per team color on the first GetMaterial call: the TeamColors asset is loaded
 * from Resources, and each entry of Colors gets its own copy of BaseMaterial tinted with that
 * color, keyed by its array index.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Data
{
    [CreateAssetMenu(fileName = "Assets/Resources/TeamColors", menuName = "GameConfigs/Base/TeamColors", order = 1)]
    public class TeamColors : ScriptableObject
    {
        private static TeamColors instance;

        public Material BaseMaterial;

        public Color[] Colors;


        private static Dictionary<int, Material> teamMaterials;


        private static void Init()
        {
            if (instance != null) return;
            instance = Resources.Load<TeamColors>("TeamColors");

            teamMaterials = new Dictionary<int, Material>();
            for (int i = 0; i < instance.Colors.Length; i++) 
            {
                Material material = new Material(instance.BaseMaterial);
                material.color = instance.Colors[i];
                teamMaterials.Add(i, material);
            }
        }


        public static Material GetMaterial(int teamId)
        {
            Init();
            // An id outside 0 to Colors.Length - 1 throws KeyNotFoundException.
            return teamMaterials[teamId];
        }
    }
}
