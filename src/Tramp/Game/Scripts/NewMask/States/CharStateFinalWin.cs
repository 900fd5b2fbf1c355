/*
 * Plays a character's final victory sequence. On entry it clears the tramp data's final-win flag,
 * turns the character toward a custom camera object and starts a delay timer that plays an
 * optional victory sound with a fade-in. Both the transition-in and the state update advance the
 * rotation each frame. Once entry ends, the current animator clip's length schedules a second
 * turn, to face back, timed to finish as the clip ends. SetupStateType adds the timers and the
 * audio fader as components, so it must run before the state is entered.
 */
using UnityEngine;
using System.Collections.Generic;

namespace PRIRALIX
{
    public class CharStateFinalWin : FSMCharState
    {
        #region CONSTANTS

        #region STATE_NAMES
        private const string ms_sStateMecanimName = "FinalWin";
        #endregion

        #region STATES
        private const string mk_sState = "CharFinalWin";
        #endregion
        #endregion

        #region VARIABLES

        #region COMPONENTS
        [SerializeField]
        private CharRotation m_oCharRotation = null;
        #endregion
        #region ROTATIONS
        [SerializeField]
        [Header("Rotate to custom camera settings")]
        private GameObject m_oFinalCustomCamera = null;
        [SerializeField]
        private float m_fRotateToFinalCustomCameraTime = 1.0f;
        [Header("Rotate to final door settings")]
        [SerializeField]
        private float m_fRotateToFinalDoorTime = 1.0f;
        #endregion
        #region SOUND
        [SerializeField]
        [Tooltip("Sound to play")]
        [Header("Sound")]
        string m_sSound;
        [SerializeField]
        [Tooltip("Delay time for playing sound")]
        float m_fDelayTime;
        [Tooltip("Is music or sfx sound?")]
        [SerializeField]
        private bool m_bIsMusic;
        [SerializeField]
        [Tooltip("If left empty it's played as a 2D sound")]
        Transform m_trPosition;
        [SerializeField]
        [Tooltip("Fade in time")]
        private float m_fFadeInTime = 1.0f;
        #endregion

        #region STATES
        /// <summary>
        /// -1 means the clip length has not been read yet. EnterEnd reads it only while it is -1
        /// and ExitBegin resets it, so the back-turn timer is scheduled at most once per entry.
        /// </summary>
        private float m_fFinalWinAnimLength = -1;
        private float m_fNormalizedTimeToTrigger;
        #endregion

        #region TEMP
        private FSMTrampData m_oTrampData;
        #endregion

        #region TIMERS
        private Timer m_oTimer;
        private Timer m_oDelayTimer;
        #endregion
        #region COMPONENTS
        private AudioFade m_oAudioFade;
        #endregion
        #endregion

        #region NEW_MASK_UPDATE
        #region AWAKE
        protected override void SetupStateType ()
        {
            m_sState = mk_sState;
            m_oTimer = gameObject.AddComponent<Timer>();
            m_oDelayTimer = gameObject.AddComponent<Timer>();
            m_oAudioFade = gameObject.AddComponent<AudioFade>();
        }
        #endregion

        #region SETUP
        protected override void SetupStateInternal (ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            // EnterBegin writes through this reference, so it relies on the character data being
            // FSMTrampData; a failed cast leaves it null.
            m_oTrampData = m_oCharData as FSMTrampData; 
        }

        public override void EnterBegin (Dictionary<string, string> dicData)
        {
            base.EnterBegin (dicData);

            m_oTrampData.m_bFinalWin = false;

            m_oCharRotation.RotateTo(CharRotation.eRotationState.CUSTOM, m_fRotateToFinalCustomCameraTime, false, m_oFinalCustomCamera);
            // The victory sound waits m_fDelayTime seconds after entry instead of starting at
            // once.
            m_oDelayTimer.Start(m_fDelayTime, PlaySoundVictory);
        }

        public override void UpdateTransitionIn ()
        {
            base.UpdateTransitionIn();

            // The rotation only moves when UpdateComponent is fed the frame delta, so this call
            // and the one in UpdateState carry the turn across both phases.
            m_oCharRotation.UpdateComponent(Time.deltaTime);
        }

        public override void EnterEnd ()
        {
            base.EnterEnd();
            // Only a single clip on layer 0 gives one definite length; empty or blended clip info
            // skips the back-turn scheduling.
            if (m_oAnimator.GetCurrentAnimatorClipInfo(0).Length == 1 && m_fFinalWinAnimLength == -1)
            {
                m_fFinalWinAnimLength = m_oAnimator.GetCurrentAnimatorClipInfo(0)[0].clip.length;
                // The turn starts early by its own duration so both end together: a 3 s clip with
                // a 1 s door time starts the turn at 2 s.
                m_oTimer.Start(m_fFinalWinAnimLength - m_fRotateToFinalDoorTime, RotateToFinalDoor);
            }
        }

        #endregion

        #region UPDATE
        public override void UpdateState ()
        {
            base.UpdateState();

            m_oCharRotation.UpdateComponent(Time.deltaTime);
        }

        #endregion

        public override void ExitBegin ()
        {
            base.ExitBegin();

            m_fFinalWinAnimLength = -1;
        }

        #region RESET
        public override void Reset ()
        {
        }
        #endregion
        #endregion

        #region OTHER_METHODS

        void PlaySoundVictory ()
        {
            // An empty sound name skips playback entirely.
            if (m_sSound != string.Empty)
            {
                // With no position set, the sound is placed at an AudioListener found in the
                // scene.
                m_oAudioFade.PlayAndFadeIn(m_sSound, m_trPosition != null ? m_trPosition.position : FindObjectOfType<AudioListener>().transform.position, m_fFadeInTime, 0f, m_bIsMusic);
            }
        }

        void RotateToFinalDoor ()
        {
            m_oCharRotation.RotateTo(CharRotation.eRotationState.BACK, m_fRotateToFinalDoorTime, false, null);
        }

        #endregion
    }
}
