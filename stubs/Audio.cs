// Stand-in for UnityEngine's sound, which keeps state and plays nothing: AudioClip, AudioSource
// (playing for the clip's length over |pitch| in scaled time), AudioListener and the Audio mixer.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        private AudioClip()
        {
        }

        public float length { get; private set; }

        /// <summary>Stand-in only: a silent placeholder clip of that length in seconds.</summary>
        public static AudioClip Blank(string name, float length) => new AudioClip { name = name, length = length };
    }

    public static class AudioListener
    {
        private static float vol = 1f;

        public static bool pause { get; set; }
        public static float volume { get => vol; set => vol = Mathf.Clamp01(value); }
    }

    public class AudioSource : Behaviour
    {
        [SerializeField] private float m_Volume = 1f;
        private readonly List<float> oneShots = new List<float>();
        private bool playing, paused;
        private float playhead;

        [field: SerializeField] public AudioClip clip { get; set; }
        [field: SerializeField] public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        [field: SerializeField] public float pitch { get; set; } = 1f;
        [field: SerializeField] public bool loop { get; set; }
        [field: SerializeField] public bool mute { get; set; }
        [field: SerializeField] public bool playOnAwake { get; set; } = true;
        public float volume { get => m_Volume; set => m_Volume = Mathf.Clamp01(value); }
        public bool isPlaying => !paused && (playing || oneShots.Count > 0);
        public float time { get => playhead; set => playhead = clip != null ? Mathf.Clamp(value, 0f, clip.length) : 0f; }

        public void Play()
        {
            if (!isActiveAndEnabled)
                Debug.LogWarning("Can not play a disabled audio source");
            else
            {
                (playing, paused, playhead) = (clip != null, false, 0f);
                if (clip != null)
                    Engine.TraceLog(name + " sound " + clip.name);
            }
        }

        /// <summary>
        /// volumeScale is ignored in this stub; in Unity it scales the one-shot's loudness relative
        /// to the source's volume.
        /// </summary>
        public void PlayOneShot(AudioClip clip, float volumeScale = 1f)
        {
            if (clip == null)
                Debug.LogWarning("PlayOneShot was called with a null AudioClip.");
            else if (isActiveAndEnabled)
            {
                oneShots.Add(clip.length);
                Engine.TraceLog(name + " sound " + clip.name);
            }
        }

        public void Stop()
        {
            (playing, paused, playhead) = (false, false, 0f);
            oneShots.Clear();
        }

        public void Pause() => paused = true;
        public void UnPause() => paused = false;
        internal override bool Ticks => true;

        internal override void EnableInternal()
        {
            if (playOnAwake && clip != null)
                Play();
        }

        internal override void DisableInternal() => Stop();

        internal override void Tick(float deltaTime)
        {
            if (paused || AudioListener.pause)
                return;
            float step = deltaTime * Math.Abs(pitch);
            for (int i = oneShots.Count - 1; i >= 0; i--)
            {
                if ((oneShots[i] -= step) <= 0f)
                    oneShots.RemoveAt(i);
            }
            if (!playing || (playhead += step) < (clip != null ? clip.length : 0f))
                return;
            if (loop && clip != null && clip.length > 0f)
                playhead %= clip.length;
            else
                (playing, playhead) = (false, 0f);
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> values = new Dictionary<string, float>();

        /// <summary>Stand-in only: a mixer that keeps its exposed parameters.</summary>
        public AudioMixer(string name) => this.name = name;

        /// <summary>
        /// Any name is stored and true returned in this stub; Unity returns false when the mixer
        /// exposes no parameter of that name. GetFloat here finds only names that SetFloat has
        /// stored.
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            values[name] = value;
            return true;
        }

        public bool GetFloat(string name, out float value) => values.TryGetValue(name, out value);
    }

    public class AudioMixerGroup : Object
    {
        /// <summary>Stand-in only: a group of the mixer.</summary>
        public AudioMixerGroup(string name, AudioMixer mixer)
        {
            this.name = name;
            audioMixer = mixer;
        }

        public AudioMixer audioMixer { get; }
    }
}
