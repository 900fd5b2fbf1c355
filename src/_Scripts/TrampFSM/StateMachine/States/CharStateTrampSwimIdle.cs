/*
 * Extends the swimming idle state with god-mode handling, following the mask manager's start and
 * finish events while the state is active. It plays the water variants of the mask clips and fires
 * the matching animator triggers. Move and jump are ignored during the transition to god state,
 * and going to idle picks the god-mode idle when god state is on. A null device reported by the
 * joystick controller forces one return to human state per stay. Mask events are subscribed in
 * EnterBegin, the joystick event in EnterEnd, and ExitBegin removes both.
 */
using UnityEngine;

using InControl;

using LantaRa.InputSystem;
namespace PRIRALIX
{
    public class CharStateTrampSwimIdle : CharStateSwimIdle
    {
        #region Transitions
        private const string mk_sGoToGodMode = "MaskOn";
        private const string mk_sGoToHumanMode = "MaskOff";
        #endregion

        #region Events

        private const string mk_sMaskOn = "MaskOn_fromWater";
        private const string mk_sMaskOff = "MaskOff_fromWater";
        private  const string mk_sGoToGodModeIdle = "MaskIdleFromSwimIdle";
        #endregion

        #region Variables

        [SerializeField]
        private NewMaskInput m_oMaskInput;
        [SerializeField]
        private MaskManager m_oMaskManager;
        [SerializeField]
        private Animation m_oMaskAnimation;

        [SerializeField]
        private JoystickInputController m_oJoystickInputController;

        /// <summary>
        /// Ensures GoToHumanState is requested only once per stay even if several null-device
        /// notifications arrive; EnterEnd clears it.
        /// </summary>
        private bool m_bExitGodModeGamepadDisconnected;

        #endregion

        protected override void SetupStateType()
        {
            base.SetupStateType();
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            base.SetupStateInternal(ref OnMoveEvent, ref OnJumpEvent);
        }

        public override void EnterBegin(System.Collections.Generic.Dictionary<string, string> dicData)
        {
            base.EnterBegin(dicData);

            m_oMaskManager.OnGodModeStarted += GodModeStarted;
            m_oMaskManager.OnGodModeFinished += GodModeFinished;
            m_oMaskInput.TransitionToFromGodEnabled = true;
        }

        public override void EnterEnd()
        {
            base.EnterEnd();

            // Reset before subscribing, so each new stay can force human state again.
            m_bExitGodModeGamepadDisconnected = false;

            m_oJoystickInputController.OnJoystickChanged += JoystickChanged;
        }

        public override void ExitBegin()
        {
            base.ExitBegin();

            m_oMaskManager.OnGodModeStarted -= GodModeStarted;
            m_oMaskManager.OnGodModeFinished -= GodModeFinished;
            m_oMaskInput.TransitionToFromGodEnabled = false;

            // Removed together with the mask events, so no handler of this state stays attached
            // after it is left.
            m_oJoystickInputController.OnJoystickChanged -= JoystickChanged;
        }

        public override void Reset()
        {
            base.Reset();

            m_oAnimator.ResetTrigger(mk_sGoToGodMode);
            m_oAnimator.ResetTrigger(mk_sGoToHumanMode);
            m_oAnimator.ResetTrigger(mk_sGoToGodModeIdle);
        }

        protected override void MoveCommand(Vector3 vPosition)
        {
            // While the mask input is changing to god state, moves are dropped and the base
            // command never runs.
            if (!m_oMaskInput.IsInTransitionToGodState)
            {
                base.MoveCommand(vPosition);
            }
        }

        protected override void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            if (!m_oMaskInput.IsInTransitionToGodState)
            {
                base.JumpCommand(eDirection);
            }
        }

        #region God mode

        private void GodModeStarted()
        {
            // Activated before playing, as in the land idle, so the water clip plays on an active
            // mask.
            m_oMaskAnimation.gameObject.SetActive(true);
            m_oMaskAnimation.Play(mk_sMaskOn);

            SetTrigger(mk_sGoToGodMode);
        }

        private void GodModeFinished()
        {
            // The mask object stays active after its off clip; only GodModeStarted changes its
            // active state.
            m_oMaskAnimation.Play(mk_sMaskOff);

            SetTrigger(mk_sGoToHumanMode);
        }

        protected override void InternalGoToIdle()
        {
            // Chooses the god-mode idle while god state is active and the ordinary idle otherwise.
            if (m_oMaskManager.IsInGodState)
            {
                SetTrigger(mk_sGoToGodModeIdle);
            }
            else
            {
                SetTrigger(mk_sGoToIdle);
            }
        }
        
        private void JoystickChanged( UnityInputDevice oDevice, bool bUnknowDevice )
        {
            // Only a null device acts; it forces human state when god state is active and this has
            // not already been done during the current stay.
            if (oDevice == null)
            {
                if (!m_bExitGodModeGamepadDisconnected && m_oMaskManager.IsInGodState)
                {
                    m_bExitGodModeGamepadDisconnected = true;

                    m_oMaskInput.GoToHumanState();
                }
            }
        }

        #endregion
    }
}
