// Stands in for UnityEngine.AudioClip and AudioSource (no sound; playback is timed by the clip length).
namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        /// <summary>Seconds; placeholders default to 1.</summary>
        public float length = 1;

        internal AudioClip() { }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [SerializeField] float m_MinDistance = 1;
        [SerializeField] float m_MaxDistance = 500;
        [SerializeField] float m_SpatialBlend;
        bool playing;
        float startTime;

        public AudioClip clip { get => m_Clip; set => m_Clip = value; }
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool loop { get => m_Loop; set => m_Loop = value; }
        public bool playOnAwake { get => m_PlayOnAwake; set => m_PlayOnAwake = value; }
        public float minDistance { get => m_MinDistance; set => m_MinDistance = value; }
        public float maxDistance { get => m_MaxDistance; set => m_MaxDistance = value; }
        public float spatialBlend { get => m_SpatialBlend; set => m_SpatialBlend = value; }

        /// <summary>True from Play until the clip's length has passed in unscaled time (forever when looping).</summary>
        public bool isPlaying =>
            playing && m_Clip != null && isActiveAndEnabled && (m_Loop || Time.realtimeSinceStartup - startTime < m_Clip.length);

        public void Play() { playing = true; startTime = Time.realtimeSinceStartup; }
        public void Stop() => playing = false;

        void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null) Play();
        }

        void OnDisable() => playing = false;
    }
}
