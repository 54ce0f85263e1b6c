/*
 * One persistent manager plays sound effects on a pool of AudioSources and music on a separate
 * looping source. Awake builds the music source and twenty pooled sources, then GenerateManager
 * registers the instance and applies volumes saved in PlayerPrefs; static entry points call
 * GenerateManager when no instance exists yet. Play takes a free pooled source or grows the pool,
 * sets 2D or 3D blend, and for non-looping clips schedules a DOTween delayed call that deactivates
 * the source after the clip, returning it to the pool. Name, SoundName and array overloads resolve
 * through SoundList or a random pick and forward to the clip overloads.
 */
using UnityEngine;
using DG.Tweening;
using Data;

namespace Dordevel
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager instance = null;

        public ListIteratorBehaivor<AudioSource> Sources;
        public AudioSource MusicSource;

        /// <summary>
        /// Static copies of the levels, so the getters work without an instance; both read 0 until
        /// GenerateManager runs.
        /// </summary>
        private static float _soundVolume;
        private static float _musicVolume;

        private void Awake()
        {
            MusicSource = new GameObject("MusicSource").AddComponent<AudioSource>();
            MusicSource.transform.parent = transform;
            MusicSource.playOnAwake = false;
            MusicSource.loop = true;

            Sources = new ListIteratorBehaivor<AudioSource>();
            // Pooled sources start inactive, and an inactive source is what counts as free.
            for (int i = 0; i < 20; i++)
            {
                AudioSource source = new GameObject("AudioSource" + i).AddComponent<AudioSource>();
                source.transform.parent = transform;
                source.playOnAwake = false;
                source.gameObject.SetActive(false);

                // Distance falloff only matters for positional plays, which set spatialBlend to 1.
                source.minDistance = 10f;
                source.maxDistance = 1000f;
                Sources.list.Add(source);
            }

            // Called once the music source and pool exist, so the saved volumes reach them.
            GenerateManager();

            // Keeps the pool and the music playing across scene loads.
            DontDestroyOnLoad(gameObject);
        }

        public static void GenerateManager()
        {
            if (instance == null)
            {
                instance = FindObjectOfType<SoundManager>();

                if (instance == null)
                {
                    GameObject gameObject = new GameObject();
                    gameObject.name = "SoundManager";
                    instance = gameObject.AddComponent<SoundManager>();
                }
            }

            // Both levels default to 1 when nothing is saved.
            _soundVolume = PlayerPrefs.GetFloat("soundLevel", 1);
            _musicVolume = PlayerPrefs.GetFloat("musicLevel", 1);

            // The setters write back to PlayerPrefs, so this step re-saves the values it just
            // read.
            SetMusicLevel(_musicVolume);
            SetSoundLevel(_soundVolume);
        }


        private static AudioSource GetSource()
        {
            if (instance == null)
            {
                GenerateManager();
            }

            if (instance != null)
            {
                // The iterator takes the next free source; only when all are busy is a new one added
                // rather than cutting off a playing sound.
                AudioSource source = instance.Sources.nextInactive;
                if (source.isActiveAndEnabled)
                {
                    // add new sound source
                    AudioSource newSource = new GameObject("AudioSource" + instance.Sources.count).AddComponent<AudioSource>();
                    newSource.transform.parent = instance.transform;
                    newSource.playOnAwake = false;

                    newSource.volume = PlayerPrefs.GetFloat("soundLevel", 1);

                    newSource.minDistance = 10f;
                    newSource.maxDistance = 1000f;
                    instance.Sources.list.Add(newSource);

                    source = newSource;
                }

                return source;
            }
            else
            {
                return null;
            }
        }

        public static void StopMusic()
        {
            if (instance == null)
            {
                GenerateManager();
            }

            if (instance == null)
            {
                return;
            }

            instance.MusicSource.Stop();
        }

        public static void PlayMusic(string name)
        {
            if (instance == null)
            {
                GenerateManager();
            }

            if (instance == null)
            {
                return;
            }

            instance.MusicSource.clip = SoundList.GetSound(name);
            instance.MusicSource.Play();
        }

        public static AudioSource Play(AudioClip sound, bool loop = false)
        {
            AudioSource source = GetSource();

            if (source == null)
            {
                return null;
            }

            // A spatialBlend of 0 plays fully 2D, so the source position has no effect.
            source.spatialBlend = 0f;

            source.loop = loop;
            source.clip = sound;

            // Looping sources stay active, and so stay out of the pool, until the caller
            // deactivates them; others are deactivated 0.1 s after the clip length. Example: a 2 s
            // clip frees its source after 2.1 s.
            if (!loop)
                DOVirtual.DelayedCall(source.clip.length + 0.1f, () => { source.gameObject.SetActive(false); });

            source.gameObject.SetActive(true);
            source.Play();

            return source;
        }

        public static AudioSource Play(string name, bool loop = false)
        {
            SoundList.Init();
            // An unknown name logs a warning and returns null rather than throwing.
            if (SoundList.Sounds == null || !SoundList.Sounds.ContainsKey(name))
            {
                Debug.LogWarning("Sound " + name + " doesn't exist");
                return null;
            }

            return Play(SoundList.Sounds[name], loop);
        }

        public static AudioSource Play(AudioClip sound, Vector3 position, bool loop = false)
        {
            AudioSource source = GetSource();

            if (source == null)
            {
                return null;
            }

            // Places the source in world space and sets full 3D blend, so the 10 to 1000 distance
            // falloff applies.
            source.transform.position = position;
            source.spatialBlend = 1f;
            source.loop = loop;
            source.clip = sound;

            if (!loop)
                DOVirtual.DelayedCall(source.clip.length + 0.1f, () => { source.gameObject.SetActive(false); });

            source.gameObject.SetActive(true);
            source.Play();

            return source;
        }

        public static AudioSource Play(string name, Vector3 position, bool loop = false)
        {
            SoundList.Init();
            if (SoundList.Sounds == null || !SoundList.Sounds.ContainsKey(name))
            {
                Debug.LogWarning("Sound " + name + " doesn't exist");
                return null;
            }

            return Play(SoundList.Sounds[name], position, loop);
        }

        public static void SetMusicLevel(float value)
        {
            // Without an instance nothing is stored, not even in PlayerPrefs.
            if (instance != null && instance.MusicSource != null)
            {
                _musicVolume = value;
                PlayerPrefs.SetFloat("musicLevel", value);
                // The stored level is unscaled while the music plays at a third of it: level 1
                // gives volume 0.33.
                instance.MusicSource.volume = value * 0.33f;
            }
        }

        public static void SetSoundLevel(float value)
        {
            if (instance != null && instance.Sources != null)
            {
                _soundVolume = value;
                PlayerPrefs.SetFloat("soundLevel", value);
                // Sets every pooled source, busy ones included.
                for (int i = 0; i < instance.Sources.count; i++)
                {
                    instance.Sources.list[i].volume = value;
                }
            }
        }

        public static float GetMusicLevel()
        {
            return _musicVolume;
        }

        public static float GetSoundLevel()
        {
            return _soundVolume;
        }

        #region SoundName extension
        public static AudioSource Play(SoundName[] soundNames, Vector3 position, bool loop = false)
        {
            if (soundNames == null || soundNames.Length < 1)
                return null;

            // A single entry skips the random pick; with more, the integer Random.Range excludes
            // its upper bound, so any index from 0 to Length-1 can be chosen.
            if (soundNames.Length == 1)
                return Play(soundNames[0].Name, position, loop);

            return Play(soundNames[UnityEngine.Random.Range(0, soundNames.Length)].Name, position, loop);
        }

        public static AudioSource Play(AudioClip[] sounds, Vector3 position, bool loop = false)
        {
            if (sounds == null || sounds.Length < 1)
                return null;

            if (sounds.Length == 1)
                return Play(sounds[0], position, loop);

            return Play(sounds[UnityEngine.Random.Range(0, sounds.Length)], position, loop);
        }

        public static AudioSource Play(SoundName soundName, Vector3 position, bool loop = false)
        {
            return Play(soundName.Name, position, loop);
        }

        public static AudioSource Play(SoundName[] soundNames, bool loop = false)
        {
            if (soundNames == null || soundNames.Length < 1)
                return null;

            if (soundNames.Length == 1)
                return Play(soundNames[0].Name, loop);

            return Play(soundNames[UnityEngine.Random.Range(0, soundNames.Length)].Name, loop);
        }

        public static AudioSource Play(AudioClip[] sounds, bool loop = false)
        {
            if (sounds == null || sounds.Length < 1)
                return null;

            if (sounds.Length == 1)
                return Play(sounds[0], loop);

            return Play(sounds[UnityEngine.Random.Range(0, sounds.Length)], loop);
        }

        public static AudioSource Play(SoundName soundName, bool loop = false)
        {
            return Play(soundName.Name, loop);
        }

        public static void PlayMusic(SoundName name)
        {
            PlayMusic(name.Name);
        }
        #endregion

        #region Quick play
        /// <summary>
        /// Goes through the name lookup, so a missing ButtonClick sound only logs a warning.
        /// </summary>
        public static void PlayClick()
        {
            Play("ButtonClick");
        }
        #endregion
    }
}
