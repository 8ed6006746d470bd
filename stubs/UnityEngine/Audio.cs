// Stand-in for the Unity engine: AudioSource. No sound: it keeps its settings and records what it played.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioSource : Behaviour
    {
        /// <summary>The clip name of every play by any source, in order (a run reads it; clear it freely).</summary>
        public static readonly List<string> Played = new List<string>();

        [SerializeField] private AudioClip m_Clip;
        [SerializeField] private bool m_Loop;
        [SerializeField] private bool m_Mute;
        [SerializeField] private float m_Volume = 1f;
        [SerializeField] private int m_Priority = 128;
        [SerializeField] private bool m_PlayOnAwake = true;
        private bool playing;
        private int playCount;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        /// <summary>Kept between 0 and 1.</summary>
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp(value, 0f, 1f); } }

        /// <summary>Kept between 0 (highest) and 256.</summary>
        public int priority { get { return m_Priority; } set { m_Priority = Mathf.Clamp(value, 0, 256); } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }

        /// <summary>True from Play until Stop or until the source is disabled (clips have no length here).</summary>
        public bool isPlaying { get { return playing; } }

        /// <summary>How many times this source started playing.</summary>
        public int PlayCount { get { return playCount; } }

        /// <summary>Plays the clip: needs the source active and enabled and a clip, as in Unity.</summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            if (m_Clip == null)
            {
                return;
            }
            playing = true;
            playCount++;
            Played.Add(m_Clip.name);
        }

        public void Stop()
        {
            playing = false;
        }

        // A source set to play on awake plays each time it is enabled, and stops when disabled.
        private void OnEnable()
        {
            if (m_PlayOnAwake && m_Clip != null)
            {
                Play();
            }
        }

        private void OnDisable()
        {
            playing = false;
        }
    }
}
