/*
 * Runs the character's jump state: it plays the jump sound on setup, and on landing plays a
 * ground-dependent sound and picks the next state by a fixed priority. A key in the tramp data
 * wins first, then a pending power unlock when no move input is held. Next comes death for a fall
 * of at least the inherited impact height, then walk when input asks to move, and idle otherwise.
 * Landing and water sounds use the same tag table and high-jump suffix as the idle state, but with
 * a 2-unit threshold.
 */
using UnityEngine;
using System.Collections;

namespace PRIRALIX
{
    public class CharStateTrampJump : CharStateJump
    {
        private const string mk_sHighJumpSuffix = "_high";
        private const string mk_sWaterEnterSound = "sfx_char_land_water_deep";
        private const string mk_sGrabSound = "sfx_char_grab";
        private const string mk_sHangSound = "sfx_char_hang";
        private const string mk_sJumpSound = "sfx_char_jump";

        private const string mk_sGoToKeyInteraction = "KeyInteraction";
        private const string mk_sGoToPA = "PAFromJump";

        [Header("Tramp Jump")]
        [SerializeField]
        private TrampPlayerInput m_oPlayerInput;

        [SerializeField]
        [Header("Sounds")]
        private float m_fMinJumpHeightForHighSound = 2.0f;

        private FSMTrampData m_oTrampData;

        private Hashtable m_oSoundsTagAssociation;

        protected override void SetupStateType()
        {
            base.SetupStateType();

            SetupGroundingSounds();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);

            m_oTrampData = m_oCharData as FSMTrampData;

            AudioManager.Play3DSoundAtPosition(mk_sJumpSound, m_oTargetTransform.position);
        }

        protected override void InternalGrounded()
        {
            PlayGroundedSound();
            // A character facing away after the jump turns back to the camera over twice the
            // rotation time, so at half the normal turn speed.
            if (m_oCharRotation.CurrentState == CharRotation.eRotationState.BACK)
            {
                m_oCharRotation.RotateTo(CharRotation.eRotationState.CAMERA, m_fRotationTime*2f);
            }


            // The order of these checks sets the priority; a key found on landing wins over a
            // power unlock and even over a fatal fall.
            if (m_oTrampData.m_oKey != null)
            {
                SetTrigger(mk_sGoToKeyInteraction);
            }
            else if (!m_bMoveRequestFromInput && m_oTrampData.m_oPowerUnlock != null)
            {
                SetTrigger(mk_sGoToPA);
            }
            else if (LastGroundedHeight - Position.y >= m_fMinHeightForDieOnImpact)
            {
                SetTrigger(mk_sGoToDie);
            }
            else if ((m_bMoveRequestFromInput && UsingVS == false) || (UsingVS == true && m_oPlayerInput.IsValidVSDirectionForMove()))
            {
                SetTrigger(mk_sGoToWalk);
            }
            else
            {
                SetTrigger(mk_sGoToIdle);
            }
        }

        public override void Reset()
        {
            base.Reset();

            // Clears the key-interaction and hang-idle triggers so neither can fire on a later
            // visit.
            m_oAnimator.ResetTrigger(mk_sGoToKeyInteraction);
            m_oAnimator.ResetTrigger(mk_sGoToHangIdle);
        }

        private void PlayGroundedSound()
        {
            string sGroundBelowTag = (string)m_oSoundsTagAssociation["Rock"];

            if (m_oCharGravity.NearestGround != null)
            {
                sGroundBelowTag = m_oSoundsTagAssociation.Contains(m_oCharGravity.NearestGround.tag) ? (string)m_oSoundsTagAssociation[m_oCharGravity.NearestGround.tag] : (string)m_oSoundsTagAssociation["Rock"];
            }

            string sIsHighJump = (LastGroundedHeight - Position.y) > m_fMinJumpHeightForHighSound ? mk_sHighJumpSuffix : string.Empty;

            sGroundBelowTag += sIsHighJump;

            AudioManager.Play3DSoundAtPosition(sGroundBelowTag, m_oTargetTransform.position);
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

        protected override void PlayEnterInWaterAudio()
        {
            string sEnterInWaterSound = mk_sWaterEnterSound;

            if ((LastGroundedHeight - Position.y) > m_fMinJumpHeightForHighSound)
            {
                sEnterInWaterSound = sEnterInWaterSound + mk_sHighJumpSuffix;
            }

            AudioManager.Play3DSoundAtPosition(sEnterInWaterSound, m_oTargetTransform.position);
        }

        protected override void PlayGrabSound()
        {
            // Angle grabs play the grab sound; every other grab type plays the hang sound.
            AudioManager.Play3DSoundAtPosition(CurrentGrab.GrabType == Grab.eGrabType.GRAB_ANGLE ? mk_sGrabSound : mk_sHangSound, m_oTargetTransform.position);
        }
    }
}
