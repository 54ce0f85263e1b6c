using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Dordevel;

namespace Data
{
    /// <summary>Класс для получения параметров с артефакта SoundList из ресурсов игры</summary>
    [CreateAssetMenu(fileName = "Assets/Resources/SoundList", menuName = "GameConfigs/Base/SoundList", order = 1)]
    public class SoundList : ScriptableObject
    {
        private static SoundList _instance;

        public AudioClip[] AudioClips;

        public static Dictionary<string, AudioClip> Sounds;


        /// <summary>Инициализация артефакта. Создаст инстанцию объекта из ресурсов игры, если он уже не был загружен</summary>
        public static void Init()
        {
            // Если объект уже инициализирован, выход
            if (_instance != null) return;

            // Загружаем наш объект и кешируем
            _instance = Resources.Load<SoundList>("SoundList");
            Sounds = new Dictionary<string, AudioClip>();
            // Clip names become the keys, so two clips with the same name throw during Init.
            for (int i = 0; i < _instance.AudioClips.Length; i++) 
            {
                Sounds.Add(_instance.AudioClips[i].name, _instance.AudioClips[i]);
            }
        }


        public static List<string> GetSoundNames()
        {
            Init();
            return Sounds.Keys.ToList();
        }


        public static AudioClip GetSound(string name)
        {
            Init();
            // An unknown name throws KeyNotFoundException instead of returning null.
            return Sounds[name];
        }
    }
}
