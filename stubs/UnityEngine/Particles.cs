// Stand-in of the Unity engine for the game's scripts: ParticleSystem, kept plain. It keeps whether it plays,
// is paused or stopped, its start values, and counts the particles emitted; its time runs with the frames, and
// a non-looping system stops after its duration. Nothing is simulated or drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Space the particles move in.
    /// </summary>
    public enum ParticleSystemSimulationSpace
    {
        Local = 0,
        World = 1,
        Custom = 2
    }

    /// <summary>
    /// A particle system: Play, Pause, Stop, Clear and Emit change its kept state.
    /// </summary>
    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        #region Structs and enumerations
        /// <summary>
        /// What runs at play time; a copy made by Instantiate starts fresh.
        /// </summary>
        private sealed class PlayState
        {
            public bool m_bPlaying;
            public bool m_bPaused;
            public float m_fTime;
            public int m_iEmitted;
        }
        #endregion

        #region Attributes, properties
        private static readonly List<ParticleSystem> s_aoSystems = new List<ParticleSystem>();

        private readonly PlayState m_oState = new PlayState();

        /// <summary>
        /// Length of one cycle in seconds (the host may set it by name).
        /// </summary>
        internal float m_fDuration = 5.0f;

        /// <summary>
        /// Starts playing when its object becomes active.
        /// </summary>
        public bool playOnAwake { get; set; } = true;

        /// <summary>
        /// Size of new particles (kept).
        /// </summary>
        public float startSize { get; set; } = 1.0f;

        /// <summary>
        /// Color of new particles (kept).
        /// </summary>
        public Color startColor { get; set; } = Color.white;

        /// <summary>
        /// Lifetime of new particles in seconds (kept).
        /// </summary>
        public float startLifetime { get; set; } = 5.0f;

        /// <summary>
        /// Start rotation in radians.
        /// </summary>
        public float startRotation { get; set; }

        /// <summary>
        /// Whether a cycle starts again after its duration.
        /// </summary>
        public bool loop { get; set; } = true;

        /// <summary>
        /// Speed factor of the system's time.
        /// </summary>
        public float playbackSpeed { get; set; } = 1.0f;

        /// <summary>
        /// Space the particles move in (kept).
        /// </summary>
        public ParticleSystemSimulationSpace simulationSpace { get; set; } = ParticleSystemSimulationSpace.Local;

        /// <summary>
        /// Length of one cycle in seconds.
        /// </summary>
        public float duration
        {
            get { return m_fDuration; }
        }

        /// <summary>
        /// Playing (not paused, not stopped).
        /// </summary>
        public bool isPlaying
        {
            get { return m_oState.m_bPlaying; }
        }

        /// <summary>
        /// Paused.
        /// </summary>
        public bool isPaused
        {
            get { return m_oState.m_bPaused; }
        }

        /// <summary>
        /// Neither playing nor paused.
        /// </summary>
        public bool isStopped
        {
            get { return !m_oState.m_bPlaying && !m_oState.m_bPaused; }
        }

        #endregion

        #region Constructors
        static ParticleSystem()
        {
            Engine.AnimationStep += Advance;
            Engine.Resetting += () => s_aoSystems.Clear();
        }

        internal ParticleSystem()
        {
            s_aoSystems.Add(this);
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Plays (from the start, or on from a pause), with the child systems by default.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem oSystem in Systems(withChildren))
            {
                PlayState oState = oSystem.m_oState;
                if (!oState.m_bPlaying && !oState.m_bPaused)
                {
                    oState.m_fTime = 0.0f;
                }
                oState.m_bPlaying = true;
                oState.m_bPaused = false;
            }
        }

        /// <summary>
        /// Stops emitting, with the child systems by default.
        /// </summary>
        public void Stop(bool withChildren = true)
        {
            foreach (ParticleSystem oSystem in Systems(withChildren))
            {
                oSystem.m_oState.m_bPlaying = false;
                oSystem.m_oState.m_bPaused = false;
            }
        }

        /// <summary>
        /// Pauses, with the child systems by default.
        /// </summary>
        public void Pause(bool withChildren = true)
        {
            foreach (ParticleSystem oSystem in Systems(withChildren))
            {
                oSystem.m_oState.m_bPlaying = false;
                oSystem.m_oState.m_bPaused = true;
            }
        }

        /// <summary>
        /// Removes the particles, with the child systems by default.
        /// </summary>
        public void Clear(bool withChildren = true)
        {
            foreach (ParticleSystem oSystem in Systems(withChildren))
            {
                oSystem.m_oState.m_iEmitted = 0;
            }
        }

        /// <summary>
        /// Emits particles at once (counted).
        /// </summary>
        public void Emit(int count)
        {
            m_oState.m_iEmitted += count;
        }

        /// <summary>
        /// Playing or paused (with the child systems by default).
        /// </summary>
        public bool IsAlive(bool withChildren = true)
        {
            foreach (ParticleSystem oSystem in Systems(withChildren))
            {
                if (oSystem.m_oState.m_bPlaying || oSystem.m_oState.m_bPaused)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Internal functions
        /// <summary>
        /// Particles emitted by Emit since the last Clear.
        /// </summary>
        internal int EmittedCount
        {
            get { return m_oState.m_iEmitted; }
        }
        #endregion

        #region Engine hooks
        internal override void EngineEnable()
        {
            if (playOnAwake)
            {
                Play(false);
            }
        }

        internal override void EngineDisable()
        {
            m_oState.m_bPlaying = false;
            m_oState.m_bPaused = false;
            m_oState.m_fTime = 0.0f;
            m_oState.m_iEmitted = 0;
        }
        #endregion

        #region Private functions
        private List<ParticleSystem> Systems(bool bWithChildren)
        {
            if (!bWithChildren)
            {
                return new List<ParticleSystem> { this };
            }
            return Engine.ComponentsInChildren(m_oGameObject, typeof(ParticleSystem), true).ConvertAll(o => (ParticleSystem)o);
        }

        /// <summary>
        /// Animation step: playing systems on active objects advance; a non-looping one stops after its duration.
        /// </summary>
        private static void Advance(float fDeltaTime)
        {
            s_aoSystems.RemoveAll(o => o.m_bDestroyed);
            foreach (ParticleSystem oSystem in s_aoSystems.ToArray())
            {
                PlayState oState = oSystem.m_oState;
                if (!oState.m_bPlaying || !oSystem.m_oGameObject.activeInHierarchy)
                {
                    continue;
                }
                oState.m_fTime += fDeltaTime * oSystem.playbackSpeed;
                if (oState.m_fTime < oSystem.m_fDuration)
                {
                    continue;
                }
                if (oSystem.loop)
                {
                    oState.m_fTime = oSystem.m_fDuration > 0.0f ? oState.m_fTime % oSystem.m_fDuration : 0.0f;
                }
                else
                {
                    oState.m_fTime = oSystem.m_fDuration;
                    oState.m_bPlaying = false;
                }
            }
        }
        #endregion
    }

    /// <summary>
    /// The host's view of the particle systems.
    /// </summary>
    public static partial class Host
    {
        /// <summary>
        /// Particles a system emitted by Emit since its last Clear (or since it was disabled).
        /// </summary>
        public static int EmittedParticles(ParticleSystem oSystem)
        {
            return oSystem.EmittedCount;
        }
    }

    /// <summary>
    /// Renderer of a particle system (added with it, as in Unity).
    /// </summary>
    public sealed class ParticleSystemRenderer : Renderer
    {
    }
}
