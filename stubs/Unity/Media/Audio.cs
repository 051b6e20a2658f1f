// Stand-in for the Unity engine (UnityEngine.AudioSource, AudioClip, UnityEngine.Audio mixer types): plain state, no sound.
// A source plays its clip for the clip's length (looping: until stopped), timed by Time.unscaledTime as audio is.
namespace UnityEngine
{
    public class AudioClip : Object
    {
        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }

        public float length
        {
            get { return frequency > 0 ? (float)samples / frequency : 0f; }
        }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioSource : Behaviour
    {
        // Playing since startTime, or paused with pausedAt seconds played.
        bool playing;
        bool paused;
        float startTime;
        float pausedAt;

        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_Mute;
        [SerializeField] Audio.AudioMixerGroup m_OutputAudioMixerGroup;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        /// <summary>
        /// Any value is stored as given here, while Unity keeps an audio source's volume within [0,
        /// 1].
        /// </summary>
        public float volume { get { return m_Volume; } set { m_Volume = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get { return m_OutputAudioMixerGroup; } set { m_OutputAudioMixerGroup = value; } }

        float Played
        {
            get { return paused ? pausedAt : Time.unscaledTime - startTime; }
        }

        bool Ended
        {
            get { return !loop && (clip == null || Played >= clip.length); }
        }

        public bool isPlaying
        {
            get { return playing && !paused && !Ended; }
        }

        // Seconds into the clip; 0 when stopped or at the end.
        public float time
        {
            get
            {
                if (!playing || Ended)
                    return 0f;
                float played = Played;
                return loop && clip.length > 0f ? played % clip.length : played;
            }
            set
            {
                if (paused)
                    pausedAt = value;
                else
                    startTime = Time.unscaledTime - value;
            }
        }

        public void Play()
        {
            if (clip == null)
                return;
            playing = true;
            paused = false;
            startTime = Time.unscaledTime;
        }

        public void Stop()
        {
            playing = false;
            paused = false;
        }

        public void Pause()
        {
            if (!playing || paused)
                return;
            pausedAt = Played;
            paused = true;
        }

        public void UnPause()
        {
            if (!paused)
                return;
            paused = false;
            startTime = Time.unscaledTime - pausedAt;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
    }

    public class AudioMixerSnapshot : Object
    {
        // There is no mixer output here to blend.
        public void TransitionTo(float timeToReach)
        {
        }
    }
}
