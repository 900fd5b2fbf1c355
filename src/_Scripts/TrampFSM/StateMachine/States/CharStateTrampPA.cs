/*
 * Runs the power acquisition state. Setup turns the character to face the camera, calls
 * AcquirePower on the unlock stored in the tramp data and plays the power sound. Both update
 * phases keep advancing that rotation each frame. On exit the unlock is cleared from the tramp
 * data, so the jump state's landing check no longer routes here.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class CharStateTrampPA : FSMCharState
    {
        private const string mk_sState = "TrampPA";

        private const float mk_fRotationTime = 0.1f;

        private const string mk_sPowerAcquisitionSound = "sfx_char_powers_get";

        [SerializeField]
        private CharRotation m_oCharRotation;

        private FSMTrampData m_oTrampData;

        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            m_oTrampData = m_oCharData as FSMTrampData;

            m_oCharRotation.RotateTo(CharRotation.eRotationState.CAMERA, mk_fRotationTime, true);

            m_oTrampData.m_oPowerUnlock.AcquirePower();

            AudioManager.Play3DSound(mk_sPowerAcquisitionSound, m_oTargetTransform);
        }

        private void InternalUpdateState()
        {
            m_oCharRotation.UpdateComponent(Time.deltaTime);
        }

        public override void UpdateTransitionIn()
        {
            InternalUpdateState();
        }

        public override void UpdateState()
        {
            InternalUpdateState();
        }

        public override void ExitBegin()
        {
            // Cleared before the base exit runs; setup needs it set again before the next entry.
            m_oTrampData.m_oPowerUnlock = null;
            base.ExitBegin();
        }
    }
}
