/*
 * Runs the character's idle state on land. It picks random idle animations and raises the odds of
 * a special idle over time. It also watches for portals, and reacts to god mode starting and to an
 * ascension flag. With touch input, each move or jump asks the portal manager whether the target
 * point lies on a usable portal. With the virtual stick, a layer trigger remembers the portal the
 * character stands in, and an upward stick push sends it there. Either way the portal goes into
 * the shared tramp data and the animator is sent to walk; timers are added once in SetupStateType
 * and restarted on every setup.
 */
using System.Collections;
using UnityEngine;
using System;

namespace PRIRALIX
{
    public class CharStateTrampIdle : CharStateIdle
    {
        private const string mk_sHighJumpSuffix = "_high";
        private const string mk_sWaterEnterSound = "sfx_char_land_water_deep";
        private const float mk_fScratchButtSoundDelay = 5.0f;
        private const string mk_sChar_scratchIdle_Sound = "sfx_char_scratchIdle";
        private const string mk_sChar_idle_wave_Sound = "sfx_char_idle_wave";
        private const string mk_sRandomIdle = "RandomIdle";
        private const int mk_iMirrorOffset = 3;
        private const int mk_iMinRandValue = 1;
        private const int mk_iMaxRandValue = 2;
        private const int mk_iSpecialMaxRandValue = 3;

        #region Transitions
        private const string mk_sGoToGodMode = "MaskOn";
        private const string mk_sGoToAscension = "IdleToAscension";
        #endregion

        #region Events

        private const string mk_sMaskOn = "MaskOn";

        #endregion

        #region Variables

        [Header("Mask")]
        [SerializeField]
        private NewMaskInput m_oMaskInput;
        [SerializeField]
        private MaskManager m_oMaskManager;
        [SerializeField]
        private Animation m_oMaskAnimation;
        [SerializeField]
        private Transform m_oHead;

        [Header("Portal")]
        [SerializeField]
        private PortalsManager m_oPortalManager;

        [Header("Portal Virtual Stick")]
        [SerializeField]
        private TriggeredByLayer m_oPortalTrigger;

        [SerializeField]
        private LayerMask m_lmPortalLayer;


        [Header("Animation")]
        [SerializeField]
        private float m_fTimeBeforeSpecialIdle = 5;

        /// <summary>
        /// Animator values for the RandomIdle parameter, in sixths from 0 to 1. Index 0 is the
        /// neutral idle, indexes 1 and 2 are the ordinary random picks and index 3 is the special
        /// one, so RandomIdle only ever reaches the first four entries.
        /// </summary>
        private readonly float[] mk_afIdleValues = new float[] { 0.000000f, 0.1666667f, 0.3333333f, 0.5f, 0.6666667f, 0.8333333f, 1.000000f };

        /// <summary>
        /// Minimum upward virtual-stick value, compared with &gt;=, that sends the character into
        /// the portal it stands in.
        /// </summary>
        [SerializeField]
        private float m_fMinYStickValueToEnterPortal = 0.6f;
        [Header("Sounds")]
        [SerializeField]
        private float m_fMinJumpHeightForHighSound = 4.0f;

        /// <summary>
        /// Usable portal currently overlapping the portal trigger, kept by the trigger callbacks
        /// and read only in virtual-stick mode.
        /// </summary>
        private Portal m_oPortalFound;
        /// <summary>
        /// Set once a stick push has committed to a portal; it stops further portal checks and
        /// makes move and jump commands return early until the next setup clears it.
        /// </summary>
        private bool m_bGoingToPortalVS = false;

        private FSMTrampData m_oTrampData;

        private Timer m_oTimerSpecialIdleAnim;
        private bool m_bIsTimeForSpecialAnim = false;
        /// <summary>
        /// Chance, from 0 to 1, that a special idle replaces the ordinary pick once the special
        /// timer has fired; it rises after every miss and returns to 0.2 only when the special idle
        /// is chosen.
        /// </summary>
        private float m_fSpecialAnimMinRatio = 0.2f;
        private Timer m_oAudioPlayTimer;

        /// <summary>
        /// Maps ground tags to landing sound names; tags not in the table fall back to the rock
        /// sound.
        /// </summary>
        private Hashtable m_oSoundsTagAssociation;

        #endregion

        /// <summary>
        /// Timers are added as components here because SetupStateInternal starts the special idle
        /// timer and RandomIdle may start the audio timer. The portal trigger gets its layer and
        /// callbacks here, before any trigger event can arrive.
        /// </summary>
        protected override void SetupStateType()
        {
            base.SetupStateType();

            m_oTimerSpecialIdleAnim = gameObject.AddComponent<Timer>();
            m_oAudioPlayTimer = gameObject.AddComponent<Timer>();
            m_oPortalTrigger.SetLayer(m_lmPortalLayer);

            InitPortalVSStuff();
            SetupGroundingSounds();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);

            m_oTrampData = m_oCharData as FSMTrampData;

            m_bIsTimeForSpecialAnim = false;
            m_bGoingToPortalVS = false;

            // The special idle only becomes possible after this delay; until EnableSpecialIdle
            // runs, RandomIdle picks only the ordinary values.
            m_oTimerSpecialIdleAnim.Start(m_fTimeBeforeSpecialIdle, EnableSpecialIdle);

            RandomIdle();

        }

        public override void UpdateTransitionIn()
        {
            base.UpdateTransitionIn();

            // Virtual-stick portal checks also run during the transition in, so a stick push is
            // caught without waiting for the transition to end.
            if (UsingVS)
            {
                CheckPortalInteractionVS();
            }
        }

        public override void UpdateState()
        {
            base.UpdateState();

            if (UsingVS)
            {
                CheckPortalInteractionVS();
            }

            // Checked every frame so an ascension flag raised in the tramp data is consumed and
            // turned into exactly one animator trigger.
            TriggerAscension();
        }

        public override void EnterBegin(System.Collections.Generic.Dictionary<string, string> dicData)
        {
            base.EnterBegin(dicData);

            // Subscribed only while the state is active; ExitBegin removes the same handler, so a
            // god-mode start outside this state never fires its trigger.
            m_oMaskManager.OnGodModeStarted += GodModeStarted;

            m_oMaskInput.TransitionToFromGodEnabled = true;
        }

        public override void ExitBegin()
        {
            base.ExitBegin();

            m_oMaskManager.OnGodModeStarted -= GodModeStarted;

            m_oMaskInput.TransitionToFromGodEnabled = false;

            // Stops a pending special idle timer so EnableSpecialIdle cannot set the flag after
            // the state is left; setup starts it again.
            m_oTimerSpecialIdleAnim.Discard();
        }

        public override void Reset()
        {
            base.Reset();

            // Clears the triggers this state can set, so one left pending from an earlier visit
            // cannot fire later; mk_sGoToGodMode names the same trigger that GodModeStarted sets
            // through mk_sMaskOn.
            m_oAnimator.ResetTrigger(mk_sGoToGodMode);
            m_oAnimator.ResetTrigger(mk_sGoToAscension);
        }

        protected override void MoveCommand(Vector3 vPosition)
        {
            // Without the virtual stick, the portal check runs on every move request before the
            // god-mode guard. The target portal in the tramp data is therefore updated even when
            // the move itself is then ignored.
            if (!UsingVS)
            {
                CheckPortalInteraction();
            }
            else
            {
                // Once the stick has committed to a portal, further moves are dropped so nothing
                // pulls the character away from it.
                if (m_bGoingToPortalVS)
                {
                    return;
                }
            }

            if (m_oMaskInput.IsInTransitionToGodState)
            {
                return;
            }

            base.MoveCommand(vPosition);
        }

        protected override void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            if (!UsingVS)
            {
                CheckPortalInteraction();
            }
            else
            {
                if (m_bGoingToPortalVS)
                {
                    return;
                }
            }

            if (m_oMaskInput.IsInTransitionToGodState)
            {
                return;
            }

            // A portal found for the jump target turns the jump into a walk toward the portal's
            // point instead.
            if (m_oTrampData.m_oTargetPortal != null)
            {
                SetTrigger(mk_sGoToWalk);
            }
            else
            {
                base.JumpCommand(eDirection);
            }
        }


        #region Random/special Idle
        private void EnableSpecialIdle()
        {
            m_bIsTimeForSpecialAnim = true;
        }
        #endregion

        #region Portal
        private void InitPortalVSStuff()
        {
            // Enter and update both record the portal, so a portal that becomes usable while the
            // character already stands in it is still picked up.
            m_oPortalTrigger.OnTriggerLayerEnter += TriggerPortalEnter;
            m_oPortalTrigger.OnTriggerLayerExit += TriggerPortalExit;
            m_oPortalTrigger.OnTriggerLayerUpdate += TriggerPortalUpdate;
        }

        private void TriggerPortalEnter(GameObject obj)
        {
            Portal oPortal = obj.GetComponent<Portal>();
            if (oPortal != null)
            {
                if (oPortal.CanBeUsed())
                {
                    m_oPortalFound = oPortal;
                }
            }
        }

        private void TriggerPortalUpdate(GameObject obj)
        {
            Portal oPortal = obj.GetComponent<Portal>();
            if (oPortal != null)
            {
                if (oPortal.CanBeUsed())
                {
                    m_oPortalFound = oPortal;
                }
            }
        }

        private void TriggerPortalExit(GameObject obj)
        {
            Portal oPortal = obj.GetComponent<Portal>();
            // Only the remembered portal is cleared; leaving any other overlapping portal keeps
            // the current one.
            if (oPortal == m_oPortalFound)
            {
                m_oPortalFound = null;
            }
        }

        private void CheckPortalInteraction()
        {
            if (m_oPortalManager != null)
            {
                // Asks which usable portal, if any, contains the point the character is heading
                // for. A portal below the character's height is dropped; otherwise the destination
                // snaps to the portal's own point. For example, standing at y 2, a portal at y 5
                // is kept and one at y 1 is discarded.
                m_oTrampData.m_oTargetPortal = m_oPortalManager.GetPortalValidInPoint(PointToReach);

                if (m_oTrampData.m_oTargetPortal != null)
                {
                    if (m_oTrampData.m_oTargetPortal.transform.position.y < Position.y)
                    {
                        m_oTrampData.m_oTargetPortal = null;
                    }
                    else
                    {
                        PointToReach = m_oTrampData.m_oTargetPortal.PointToReach;
                    }
                }
            }
        }

        private void CheckPortalInteractionVS()
        {
            // All four conditions must hold: no animator trigger is already requested, no portal
            // is being approached, a portal is remembered, and it is still usable at this moment.
            if (!m_bTriggerChangeRequested &&
                !m_bGoingToPortalVS &&
                m_oPortalFound != null &&
                m_oPortalFound.CanBeUsed())
            {
                if (VSDirection.y >= m_fMinYStickValueToEnterPortal)
                {
                    m_oTrampData.m_oTargetPortal = m_oPortalFound;

                    PointToReach = m_oTrampData.m_oTargetPortal.PointToReach;

                    m_bGoingToPortalVS = true;
                    // The inherited timer is discarded before the walk trigger so whatever it
                    // counts down does not fire after the state has committed to the portal.
                    m_oTimer.Discard();
                    SetTrigger(mk_sGoToWalk);
                }
            }
        }
        #endregion

        #region God mode

        private void GodModeStarted()
        {
            // The mask object is activated before its clip is played, so the clip runs on an
            // active object.
            m_oMaskAnimation.gameObject.SetActive(true);

            m_oMaskAnimation.Play(mk_sMaskOn);

            // Only turns toward the camera when not already facing it, so an existing
            // camera-facing state is not restarted.
            if (m_oCharRotation.CurrentState != CharRotation.eRotationState.CAMERA)
            {
                m_oCharRotation.RotateTo(CharRotation.eRotationState.CAMERA, m_fRotateToCameraTime);
            }

            SetTrigger(mk_sMaskOn);
        }

        #endregion

        public void RandomIdle()
        {
            // Random idles are used only while facing the camera or during the god-mode
            // transition; in every other case the neutral value at index 0 is set.
            if (m_oCharRotation.CurrentState == CharRotation.eRotationState.CAMERA ||
                m_oMaskInput.IsInTransitionToGodState)
            {
                // Unity's integer Range excludes its upper bound, so adding 1 yields 1 or 2.
                int iRand = UnityEngine.Random.Range(mk_iMinRandValue, mk_iMaxRandValue + 1);

                if (m_bIsTimeForSpecialAnim)
                {
                    // After the timer has fired, a roll at or below the current ratio forces index
                    // 3. Starting at 0.2, each miss adds 0.166: 0.2, 0.366, 0.532, 0.698, 0.864,
                    // then 1.0 after the cap. The special idle is therefore certain on the sixth
                    // try.
                    iRand = UnityEngine.Random.value <= m_fSpecialAnimMinRatio ? mk_iSpecialMaxRandValue : iRand;

                    if (iRand == mk_iSpecialMaxRandValue)
                    {
                        // Choosing the special idle restarts the wait, clears the flag, resets the
                        // chance and plays the wave sound at once.
                        m_oTimerSpecialIdleAnim.Start(m_fTimeBeforeSpecialIdle, EnableSpecialIdle);
                        m_bIsTimeForSpecialAnim = false;
                        m_fSpecialAnimMinRatio = 0.2f;

                        AudioManager.Play3DSoundAtPosition(mk_sChar_idle_wave_Sound, m_oTargetTransform.position);
                    }
                    else
                    {
                        m_fSpecialAnimMinRatio = Mathf.Min(1.0f, m_fSpecialAnimMinRatio + 0.166f);
                    }
                }
                
                // Index 2 schedules the scratch sound 5 seconds later; a special pick has already
                // replaced the value with 3, so it never gets this sound.
                if (iRand == mk_iMaxRandValue)
                {
                    m_oAudioPlayTimer.Start(mk_fScratchButtSoundDelay,PlayScratchButt);
                }
                m_oAnimator.SetFloat(mk_sRandomIdle, mk_afIdleValues[iRand]);
            }
            else
            {
                m_oAnimator.SetFloat(mk_sRandomIdle, mk_afIdleValues[0]);
            }
        }

        private void TriggerAscension()
        {
            if (m_oTrampData.m_bAscension)
            {
                m_oTrampData.m_bAscension = false;
                SetTrigger(mk_sGoToAscension);
            }
        }

        private void SetupGroundingSounds()
        {
            m_oSoundsTagAssociation = new Hashtable();

            m_oSoundsTagAssociation.Add("Sand", "sfx_char_land_sand");
            m_oSoundsTagAssociation.Add("Rock", "sfx_char_land_rock");
            m_oSoundsTagAssociation.Add("Wood", "sfx_char_land_wood");
            m_oSoundsTagAssociation.Add("Crystal", "sfx_char_land_crystal");
            m_oSoundsTagAssociation.Add("Grass", "sfx_char_land_grass");
        }
        private void PlayScratchButt()
        {
            AudioManager.Play3DSoundAtPosition(mk_sChar_scratchIdle_Sound, m_oTargetTransform.position);
        }

        protected override void PlayGroundedSound()
        {
            // Rock is the default both when no ground is found and when the ground's tag is not in
            // the table.
            string sGroundBelowTag = (string)m_oSoundsTagAssociation["Rock"];

            if (m_oCharGravity.NearestGround != null)
            {
                sGroundBelowTag = m_oSoundsTagAssociation.Contains(m_oCharGravity.NearestGround.tag) ? (string)m_oSoundsTagAssociation[m_oCharGravity.NearestGround.tag] : (string)m_oSoundsTagAssociation["Rock"];
            }

            // For example, last grounded at 10 and now at 5 gives a drop of 5, above 4, so sand
            // ground plays sfx_char_land_sand_high.
            string sIsHighJump = (LastGroundedHeight - Position.y) > m_fMinJumpHeightForHighSound ? mk_sHighJumpSuffix : string.Empty;

            sGroundBelowTag += sIsHighJump;

            AudioManager.Play3DSoundAtPosition(sGroundBelowTag, m_oTargetTransform.position);
        }

        protected override void PlayEnterInWaterSound()
        {
            string sEnterInWaterSound = mk_sWaterEnterSound;

            if ((LastGroundedHeight - Position.y) > m_fMinJumpHeightForHighSound)
            {
                sEnterInWaterSound = sEnterInWaterSound + mk_sHighJumpSuffix;
            }

            AudioManager.Play3DSoundAtPosition(sEnterInWaterSound, m_oTargetTransform.position);
        }
    }
}
