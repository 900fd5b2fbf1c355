// Stand-in of the Unity engine for the game's scripts: audio, kept plain. AudioSource keeps its values and
// whether it plays (until Stop, or until its clip's length has passed when it has a clip and does not loop),
// AudioClip has a length, AudioListener marks the listener, and UnityEngine.Audio.AudioMixer keeps the values
// set on it. No sound comes out.
using System;
using System.Collections.Generic;
using UnityEngine.Audio;

namespace UnityEngine
{
    /// <summary>
    /// A sound asset: a length.
    /// </summary>
    public sealed class AudioClip : Object
    {
        private float m_fLength;

        private AudioClip()
        {
        }

        /// <summary>
        /// Length in seconds.
        /// </summary>
        public float length
        {
            get { return m_fLength; }
        }

        /// <summary>
        /// A clip of lengthSamples samples at frequency samples per second.
        /// </summary>
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip oClip = new AudioClip();
            oClip.name = name;
            oClip.m_fLength = frequency > 0 ? (float)lengthSamples / frequency : 0.0f;
            return oClip;
        }
    }

    /// <summary>
    /// Plays a clip (no sound comes out): it keeps its values and whether it plays, paused or not.
    /// </summary>
    public sealed class AudioSource : Behaviour
    {
        #region Structs and enumerations
        /// <summary>
        /// What runs at play time; a copy made by Instantiate starts stopped.
        /// </summary>
        private sealed class PlayState
        {
            public bool m_bPlaying;
            public bool m_bPaused;
            public float m_fPosition;
            public float m_fStamp;
        }
        #endregion

        #region Attributes, properties
        private readonly PlayState m_oState = new PlayState();
        private float m_fVolume = 1.0f;
        private float m_fPitch = 1.0f;

        /// <summary>
        /// Clip played by Play.
        /// </summary>
        public AudioClip clip { get; set; }

        /// <summary>
        /// Whether the clip plays again at its end.
        /// </summary>
        public bool loop { get; set; }

        /// <summary>
        /// Volume, 0..1.
        /// </summary>
        public float volume
        {
            get { return m_fVolume; }
            set { m_fVolume = Mathf.Clamp01(value); }
        }

        /// <summary>
        /// Playback rate (1 = normal).
        /// </summary>
        public float pitch
        {
            get { return m_fPitch; }
            set
            {
                m_oState.m_fPosition = Position;
                m_oState.m_fStamp = Time.unscaledTime;
                m_fPitch = value;
            }
        }

        /// <summary>
        /// Distance where the sound stops fading (kept).
        /// </summary>
        public float maxDistance { get; set; } = 500.0f;

        /// <summary>
        /// Playing and not paused; with a clip that does not loop, until its length has passed.
        /// </summary>
        public bool isPlaying
        {
            get { return m_oState.m_bPlaying && (clip == null || loop || Position < clip.length); }
        }

        /// <summary>
        /// Seconds of the clip played since Play.
        /// </summary>
        private float Position
        {
            get
            {
                if (!m_oState.m_bPlaying)
                {
                    return m_oState.m_fPosition;
                }
                return m_oState.m_fPosition + (Time.unscaledTime - m_oState.m_fStamp) * Math.Abs(m_fPitch);
            }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Plays from the start (a disabled source warns and does not play, as in Unity).
        /// </summary>
        public void Play()
        {
            if (!isActiveAndEnabled)
            {
                Debug.LogWarning("Can not play a disabled audio source");
                return;
            }
            m_oState.m_bPlaying = true;
            m_oState.m_bPaused = false;
            m_oState.m_fPosition = 0.0f;
            m_oState.m_fStamp = Time.unscaledTime;
        }

        /// <summary>
        /// Pauses where it is.
        /// </summary>
        public void Pause()
        {
            if (!m_oState.m_bPlaying)
            {
                return;
            }
            m_oState.m_fPosition = Position;
            m_oState.m_bPlaying = false;
            m_oState.m_bPaused = true;
        }

        /// <summary>
        /// Goes on from a pause.
        /// </summary>
        public void UnPause()
        {
            if (!m_oState.m_bPaused)
            {
                return;
            }
            m_oState.m_bPaused = false;
            m_oState.m_bPlaying = true;
            m_oState.m_fStamp = Time.unscaledTime;
        }

        /// <summary>
        /// Stops and goes back to the start.
        /// </summary>
        public void Stop()
        {
            m_oState.m_bPlaying = false;
            m_oState.m_bPaused = false;
            m_oState.m_fPosition = 0.0f;
        }
        #endregion

        #region Engine hooks
        internal override void EngineDisable()
        {
            Stop();
        }
        #endregion
    }

    /// <summary>
    /// Where sound is heard from (plain).
    /// </summary>
    public sealed class AudioListener : Behaviour
    {
    }

    /// <summary>
    /// The host's side of audio assets.
    /// </summary>
    public static partial class Host
    {
        /// <summary>
        /// An audio mixer asset, to hand to the game's serialized fields.
        /// </summary>
        public static AudioMixer CreateAudioMixer(string sName)
        {
            return new AudioMixer { name = sName };
        }
    }
}

namespace UnityEngine.Audio
{
    /// <summary>
    /// An audio mixer: it keeps the values of its exposed parameters.
    /// </summary>
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_afValues = new Dictionary<string, float>();

        internal AudioMixer()
        {
        }

        /// <summary>
        /// Sets an exposed parameter (kept).
        /// </summary>
        public bool SetFloat(string name, float value)
        {
            m_afValues[name] = value;
            return true;
        }

        /// <summary>
        /// The value set on a parameter; false when none was set.
        /// </summary>
        public bool GetFloat(string name, out float value)
        {
            return m_afValues.TryGetValue(name, out value);
        }
    }
}
