// Stand-in of the Master Audio asset (Dark Tonic) for the game's scripts. No sound comes out: sound groups are made
// by name on first use, each play takes a variation (a GameObject with an AudioSource and a SoundGroupVariation,
// under a kept "MasterAudio" object) that plays until it is stopped, and the stand-in keeps which groups and buses
// play, are muted, paused or faded, and answers from that. Fades run over unscaled time, as audio does.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DarkTonic.MasterAudio
{
    /// <summary>
    /// What a play call did: whether a sound plays, and the variation that plays it.
    /// </summary>
    public class PlaySoundResult
    {
        /// <summary>
        /// Whether the sound started.
        /// </summary>
        public bool SoundPlayed { get; set; }

        /// <summary>
        /// The variation playing the sound.
        /// </summary>
        public SoundGroupVariation ActingVariation { get; set; }
    }

    /// <summary>
    /// One voice of a sound group: an AudioSource that plays the group's sound.
    /// </summary>
    public class SoundGroupVariation : MonoBehaviour
    {
        #region Attributes, properties
        /// <summary>
        /// Fade-in time the game may use for this variation (seconds).
        /// </summary>
        public float fadeInTime = 0.0f;

        /// <summary>
        /// Fade-out time the game may use for this variation (seconds).
        /// </summary>
        public float fadeOutTime = 0.0f;

        internal MasterAudio.SoundGroup m_oGroup;
        internal Transform m_oSourceTransform;
        internal bool m_bPaused;
        internal float m_fStartTime;
        private AudioSource m_oAudio;
        private float m_fPlayVolume = 1.0f;
        private float m_fAdjustVolume = 1.0f;
        private float m_fFadeStartVolume = 1.0f;
        private float m_fFadeStartTime;
        private float m_fFadeDuration = -1.0f;
        private int m_iAppliedGroupFade;

        /// <summary>
        /// The AudioSource of this variation.
        /// </summary>
        public AudioSource VarAudio
        {
            get
            {
                if (m_oAudio == null)
                {
                    m_oAudio = GetComponent<AudioSource>();
                }
                return m_oAudio;
            }
        }

        /// <summary>
        /// The variation's Transform.
        /// </summary>
        public Transform Trans
        {
            get { return transform; }
        }

        /// <summary>
        /// A Transform the variation stays on, every frame (null: it stays where it is).
        /// </summary>
        public Transform ObjectToFollow { get; set; }

        /// <summary>
        /// Whether the variation's AudioSource is playing.
        /// </summary>
        public bool IsPlaying
        {
            get { return VarAudio != null && VarAudio.isPlaying; }
        }

        /// <summary>
        /// Whether a fade-out is running.
        /// </summary>
        private bool FadingOut
        {
            get { return m_fFadeDuration >= 0.0f; }
        }
        #endregion

        #region Public functions
        /// <summary>
        /// Sets the volume as a share (0 to 1) of the volume the sound was played at.
        /// </summary>
        public void AdjustVolume(float volumePercentage)
        {
            m_fAdjustVolume = volumePercentage;
            ApplyVolume();
        }

        /// <summary>
        /// Stops the sound.
        /// </summary>
        public void Stop(bool stopEndDetection = false)
        {
            if (VarAudio != null)
            {
                VarAudio.Stop();
            }
            m_bPaused = false;
            m_fFadeDuration = -1.0f;
            ObjectToFollow = null;
        }
        #endregion

        #region Internal functions
        /// <summary>
        /// Starts the sound at a volume share and pitch, from a Transform (or none).
        /// </summary>
        internal void Begin(float fVolume, float fPitch, Transform oSource)
        {
            m_fPlayVolume = fVolume;
            m_fAdjustVolume = 1.0f;
            m_fFadeDuration = -1.0f;
            m_bPaused = false;
            m_oSourceTransform = oSource;
            m_fStartTime = Time.unscaledTime;
            ObjectToFollow = null;
            VarAudio.pitch = fPitch * m_oGroup.BusPitch;
            ApplyVolume();
            VarAudio.Play();
        }

        /// <summary>
        /// Fades the sound out over fTime seconds, then stops it.
        /// </summary>
        internal void FadeOutAndStop(float fTime)
        {
            if (fTime <= 0.0f)
            {
                Stop();
                return;
            }
            m_fFadeStartVolume = FadeVolume();
            m_fFadeStartTime = Time.unscaledTime;
            m_fFadeDuration = fTime;
        }

        internal void Pause()
        {
            if (VarAudio.isPlaying)
            {
                VarAudio.Pause();
                m_bPaused = true;
            }
        }

        internal void SetPitch(float fPitch)
        {
            VarAudio.pitch = fPitch;
        }

        /// <summary>
        /// Puts the kept volume on the AudioSource: play volume x adjustment x group volume x fade.
        /// </summary>
        internal void ApplyVolume()
        {
            if (VarAudio != null)
            {
                VarAudio.volume = m_fPlayVolume * m_fAdjustVolume * m_oGroup.Volume * FadeVolume();
            }
        }

        private float FadeVolume()
        {
            if (!FadingOut)
            {
                return 1.0f;
            }
            float fRatio = m_fFadeDuration <= 0.0f ? 1.0f : (Time.unscaledTime - m_fFadeStartTime) / m_fFadeDuration;
            return m_fFadeStartVolume * (1.0f - Mathf.Clamp01(fRatio));
        }

        private void Update()
        {
            if (ObjectToFollow != null)
            {
                transform.position = ObjectToFollow.position;
            }
            bool bGroupFading = m_oGroup.Fading;
            if (FadingOut || bGroupFading || m_iAppliedGroupFade != m_oGroup.m_iFadeId)
            {
                ApplyVolume();
                m_iAppliedGroupFade = bGroupFading ? -1 : m_oGroup.m_iFadeId;
            }
            if (FadingOut && Time.unscaledTime - m_fFadeStartTime >= m_fFadeDuration)
            {
                Stop();
            }
        }
        #endregion
    }

    /// <summary>
    /// Master Audio's static API: play, stop, pause, mute and fade sound groups and buses.
    /// </summary>
    public static class MasterAudio
    {
        #region Structs and enumerations
        /// <summary>
        /// A sound group: its variations and what is kept about it.
        /// </summary>
        internal sealed class SoundGroup
        {
            public string m_sName;
            public string m_sBus;
            public bool m_bMuted;
            public GameObject m_oObject;
            public readonly List<SoundGroupVariation> m_aoVariations = new List<SoundGroupVariation>();
            public float m_fVolumeFrom = 1.0f;
            public float m_fVolumeTo = 1.0f;
            public float m_fFadeStart;
            public float m_fFadeDuration;
            public int m_iFadeId;

            /// <summary>
            /// Group volume now (it moves during a group fade).
            /// </summary>
            public float Volume
            {
                get
                {
                    if (!Fading)
                    {
                        return m_fVolumeTo;
                    }
                    return Mathf.Lerp(m_fVolumeFrom, m_fVolumeTo, (Time.unscaledTime - m_fFadeStart) / m_fFadeDuration);
                }
            }

            /// <summary>
            /// Whether a group fade is running.
            /// </summary>
            public bool Fading
            {
                get { return m_fFadeDuration > 0.0f && Time.unscaledTime - m_fFadeStart < m_fFadeDuration; }
            }

            /// <summary>
            /// Pitch of the group's bus (1 without a bus).
            /// </summary>
            public float BusPitch
            {
                get { return m_sBus != null && s_afBusPitches.TryGetValue(m_sBus, out float fPitch) ? fPitch : 1.0f; }
            }
        }
        #endregion

        #region Attributes
        /// <summary>
        /// Variations a group keeps at most; a play beyond that takes over the oldest one.
        /// </summary>
        private const int mk_iMAX_VARIATIONS = 8;

        private static readonly Dictionary<string, SoundGroup> s_aoGroups = new Dictionary<string, SoundGroup>();
        private static readonly Dictionary<string, string> s_asGroupBuses = new Dictionary<string, string>();
        private static readonly Dictionary<string, float> s_afBusPitches = new Dictionary<string, float>();
        private static GameObject s_oRoot;
        private static bool s_bEverythingMuted;
        #endregion

        #region Constructors
        static MasterAudio()
        {
            Engine.Resetting += () =>
            {
                s_aoGroups.Clear();
                s_asGroupBuses.Clear();
                s_afBusPitches.Clear();
                s_oRoot = null;
                s_bEverythingMuted = false;
            };
        }
        #endregion

        #region Play
        /// <summary>
        /// Plays a group's sound at a position.
        /// </summary>
        public static PlaySoundResult PlaySound3DAtVector3(string sType, Vector3 sourcePosition, float volumePercentage = 1.0f, float? pitch = null)
        {
            return Play(sType, sourcePosition, null, false, volumePercentage, pitch);
        }

        /// <summary>
        /// Plays a group's sound at a position, without a result.
        /// </summary>
        public static void PlaySound3DAtVector3AndForget(string sType, Vector3 sourcePosition, float volumePercentage = 1.0f, float? pitch = null)
        {
            Play(sType, sourcePosition, null, false, volumePercentage, pitch);
        }

        /// <summary>
        /// Plays a group's sound that follows a Transform.
        /// </summary>
        public static PlaySoundResult PlaySound3DFollowTransform(string sType, Transform sourceTrans, float volumePercentage = 1.0f, float? pitch = null)
        {
            return Play(sType, sourceTrans.position, sourceTrans, true, volumePercentage, pitch);
        }

        /// <summary>
        /// Plays a group's sound that follows a Transform, without a result.
        /// </summary>
        public static void PlaySound3DFollowTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1.0f, float? pitch = null)
        {
            Play(sType, sourceTrans.position, sourceTrans, true, volumePercentage, pitch);
        }

        /// <summary>
        /// Plays a group's sound where a Transform is now, without a result.
        /// </summary>
        public static void PlaySound3DAtTransformAndForget(string sType, Transform sourceTrans, float volumePercentage = 1.0f, float? pitch = null)
        {
            Play(sType, sourceTrans.position, sourceTrans, false, volumePercentage, pitch);
        }

        /// <summary>
        /// Plays a group's sound at the Master Audio object, without a result.
        /// </summary>
        public static void PlaySound3DAndForget(string sType, float volumePercentage = 1.0f, float? pitch = null)
        {
            Play(sType, Root().transform.position, null, false, volumePercentage, pitch);
        }

        private static PlaySoundResult Play(string sType, Vector3 v3Position, Transform oSource, bool bFollow, float fVolume, float? fPitch)
        {
            SoundGroup oGroup = Group(sType);
            SoundGroupVariation oVariation = FreeVariation(oGroup);
            oVariation.Stop();
            oVariation.transform.position = v3Position;
            oVariation.Begin(fVolume, fPitch ?? 1.0f, oSource);
            if (bFollow)
            {
                oVariation.ObjectToFollow = oSource;
            }
            return new PlaySoundResult { SoundPlayed = true, ActingVariation = oVariation };
        }
        #endregion

        #region Stop, pause, fade
        /// <summary>
        /// Pauses every playing variation of a group.
        /// </summary>
        public static void PauseSoundGroup(string sType)
        {
            foreach (SoundGroupVariation oVariation in Variations(sType, null))
            {
                oVariation.Pause();
            }
        }

        /// <summary>
        /// Pauses the group's variations played from a Transform.
        /// </summary>
        public static void PauseSoundGroupOfTransform(Transform sourceTrans, string sType)
        {
            foreach (SoundGroupVariation oVariation in Variations(sType, sourceTrans))
            {
                oVariation.Pause();
            }
        }

        /// <summary>
        /// Stops the group's variations played from a Transform.
        /// </summary>
        public static void StopSoundGroupOfTransform(Transform sourceTrans, string sType)
        {
            foreach (SoundGroupVariation oVariation in Variations(sType, sourceTrans))
            {
                oVariation.Stop();
            }
        }

        /// <summary>
        /// Fades out the group's variations played from a Transform over fadeTime seconds, then stops them.
        /// </summary>
        public static void FadeOutSoundGroupOfTransform(Transform sourceTrans, string sType, float fadeTime)
        {
            foreach (SoundGroupVariation oVariation in Variations(sType, sourceTrans))
            {
                if (oVariation.IsPlaying)
                {
                    oVariation.FadeOutAndStop(fadeTime);
                }
            }
        }

        /// <summary>
        /// Moves a group's volume to newVolume over fadeTime seconds.
        /// </summary>
        public static void FadeSoundGroupToVolume(string sType, float newVolume, float fadeTime)
        {
            SoundGroup oGroup = Group(sType);
            oGroup.m_fVolumeFrom = oGroup.Volume;
            oGroup.m_fVolumeTo = newVolume;
            oGroup.m_fFadeStart = Time.unscaledTime;
            oGroup.m_fFadeDuration = Math.Max(0.0f, fadeTime);
            ++oGroup.m_iFadeId;
            foreach (SoundGroupVariation oVariation in oGroup.m_aoVariations)
            {
                oVariation.ApplyVolume();
            }
        }

        /// <summary>
        /// Stops every sound.
        /// </summary>
        public static void StopEverything()
        {
            foreach (SoundGroup oGroup in s_aoGroups.Values)
            {
                foreach (SoundGroupVariation oVariation in oGroup.m_aoVariations)
                {
                    oVariation.Stop();
                }
            }
        }

        /// <summary>
        /// Whether a variation of the group is playing (not stopped or paused).
        /// </summary>
        public static bool IsPlayingASourceInGroup(string sType)
        {
            foreach (SoundGroupVariation oVariation in Variations(sType, null))
            {
                if (oVariation.IsPlaying)
                {
                    return true;
                }
            }
            return false;
        }
        #endregion

        #region Mute
        /// <summary>
        /// Mutes a group: it still plays, unheard.
        /// </summary>
        public static void MuteGroup(string sType)
        {
            Group(sType).m_bMuted = true;
        }

        public static void UnmuteGroup(string sType)
        {
            Group(sType).m_bMuted = false;
        }

        /// <summary>
        /// Mutes all sound (the groups keep their own mute).
        /// </summary>
        public static void MuteEverything()
        {
            s_bEverythingMuted = true;
        }

        public static void UnmuteEverything()
        {
            s_bEverythingMuted = false;
        }
        #endregion

        #region Buses and events
        /// <summary>
        /// Sets the pitch of a bus: its playing sounds and those played later.
        /// </summary>
        public static void ChangeBusPitch(string busName, float pitch)
        {
            s_afBusPitches[busName] = pitch;
            foreach (SoundGroup oGroup in s_aoGroups.Values)
            {
                if (oGroup.m_sBus == busName)
                {
                    foreach (SoundGroupVariation oVariation in oGroup.m_aoVariations)
                    {
                        if (oVariation.IsPlaying)
                        {
                            oVariation.SetPitch(pitch);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Stops the sounds of the groups assigned to a bus (Host.AssignAudioBus).
        /// </summary>
        public static void StopBus(string busName)
        {
            foreach (SoundGroup oGroup in s_aoGroups.Values)
            {
                if (oGroup.m_sBus == busName)
                {
                    foreach (SoundGroupVariation oVariation in oGroup.m_aoVariations)
                    {
                        oVariation.Stop();
                    }
                }
            }
        }

        /// <summary>
        /// Fires a custom event for Master Audio's event listeners; the game has none, so nothing plays.
        /// </summary>
        public static void FireCustomEvent(string customEventName, Vector3 eventOrigin)
        {
        }
        #endregion

        #region Kept state
        /// <summary>
        /// The group of that name, made on first use.
        /// </summary>
        internal static SoundGroup Group(string sType)
        {
            sType = sType ?? string.Empty;
            if (!s_aoGroups.TryGetValue(sType, out SoundGroup oGroup))
            {
                oGroup = new SoundGroup { m_sName = sType };
                s_asGroupBuses.TryGetValue(sType, out oGroup.m_sBus);
                s_aoGroups[sType] = oGroup;
            }
            if (oGroup.m_oObject == null)
            {
                oGroup.m_oObject = new GameObject(sType);
                oGroup.m_oObject.transform.SetParent(Root().transform, false);
                oGroup.m_aoVariations.Clear();
            }
            return oGroup;
        }

        internal static void AssignBus(string sGroup, string sBus)
        {
            s_asGroupBuses[sGroup] = sBus;
            if (s_aoGroups.TryGetValue(sGroup, out SoundGroup oGroup))
            {
                oGroup.m_sBus = sBus;
            }
        }

        internal static bool IsMuted(string sGroup)
        {
            return s_bEverythingMuted || (s_aoGroups.TryGetValue(sGroup, out SoundGroup oGroup) && oGroup.m_bMuted);
        }

        private static GameObject Root()
        {
            if (s_oRoot == null)
            {
                s_oRoot = new GameObject("MasterAudio");
                UnityEngine.Object.DontDestroyOnLoad(s_oRoot);
            }
            return s_oRoot;
        }

        /// <summary>
        /// A variation that is neither playing nor paused; a new one while the group has few; else the oldest.
        /// </summary>
        private static SoundGroupVariation FreeVariation(SoundGroup oGroup)
        {
            oGroup.m_aoVariations.RemoveAll(o => o == null);
            SoundGroupVariation oOldest = null;
            foreach (SoundGroupVariation oVariation in oGroup.m_aoVariations)
            {
                if (!oVariation.IsPlaying && !oVariation.m_bPaused)
                {
                    return oVariation;
                }
                if (oOldest == null || oVariation.m_fStartTime < oOldest.m_fStartTime)
                {
                    oOldest = oVariation;
                }
            }
            if (oGroup.m_aoVariations.Count >= mk_iMAX_VARIATIONS)
            {
                return oOldest;
            }
            GameObject oObject = new GameObject(oGroup.m_sName + " " + (oGroup.m_aoVariations.Count + 1));
            oObject.transform.SetParent(oGroup.m_oObject.transform, false);
            oObject.AddComponent<AudioSource>();
            SoundGroupVariation oNew = oObject.AddComponent<SoundGroupVariation>();
            oNew.m_oGroup = oGroup;
            oGroup.m_aoVariations.Add(oNew);
            return oNew;
        }

        /// <summary>
        /// The group's variations (those played from oSource only, when given).
        /// </summary>
        private static List<SoundGroupVariation> Variations(string sType, Transform oSource)
        {
            List<SoundGroupVariation> aoResult = new List<SoundGroupVariation>();
            if (sType == null || !s_aoGroups.TryGetValue(sType, out SoundGroup oGroup))
            {
                return aoResult;
            }
            foreach (SoundGroupVariation oVariation in oGroup.m_aoVariations)
            {
                if (oVariation != null && (oSource == null || oVariation.m_oSourceTransform == oSource))
                {
                    aoResult.Add(oVariation);
                }
            }
            return aoResult;
        }
        #endregion
    }
}

namespace UnityEngine
{
    public static partial class Host
    {
        /// <summary>
        /// Assigns a Master Audio sound group to a bus (as Master Audio's inspector does), for StopBus and ChangeBusPitch.
        /// </summary>
        public static void AssignAudioBus(string sGroup, string sBus)
        {
            DarkTonic.MasterAudio.MasterAudio.AssignBus(sGroup, sBus);
        }

        /// <summary>
        /// Whether a Master Audio sound group is muted (on its own or by MuteEverything).
        /// </summary>
        public static bool IsAudioGroupMuted(string sGroup)
        {
            return DarkTonic.MasterAudio.MasterAudio.IsMuted(sGroup);
        }
    }
}
