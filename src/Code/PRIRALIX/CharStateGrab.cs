/*
 * Keeps the character hanging on CurrentGrab. Setup snaps the character to a position computed
 * from both colliders. Without the virtual stick, any move command drops the character, and a jump
 * either leaves the grab or climbs, depending on the jump's direction relative to the grab. With
 * the stick, input is ignored for m_fTimeBeforeConsiderVSMoveCommands, then read each frame
 * against the stick thresholds, with climbing taking priority. Rotation updates every frame during
 * the transition and the state.
 */
using UnityEngine;

namespace PRIRALIX
{
    public class CharStateGrab : FSMCharState
    {
        //-----------------------------------------------------------------
        #region CONST
        private const string    mk_sGoToClimbUp = "ClimbUp";
        private const string    mk_sGoToJump    = "JumpFromGrab";
        private const string    mk_sGoToDrop    = "Drop";
        private const string    mk_sState       = "CharGrab";
        #endregion

        //-----------------------------------------------------------------
        #region MEMBERS
        [Header("Virtual Stick Interaction")]
        [SerializeField]
        [Tooltip("If the stick Y value is higher than this the climb command is triggered")]
        private float   m_fMinYValueForClimbUp  = 0.3f;

        [SerializeField]
        [Tooltip("If the stick Y value is lower than this the drop command is triggered")]
        private float   m_fMinYValueForDropDown = -0.3f;

        [SerializeField]
        [Tooltip("If the stick absolute X value is higher than this the direction is considered")]
        private float   m_fMinXValueForMoveDir = 0.3f;

        [SerializeField]
        private float   m_fTimeBeforeConsiderVSMoveCommands = 0.66f;

        [Header("Grab Components")]
        [SerializeField]
        private CharRotation    m_oCharRotation     = null;
        [SerializeField]
        private Collider        m_oCharGrabCollider = null;

        /// <summary>
        /// Time since setup, advanced only while using the virtual stick.
        /// </summary>
        private float           m_fTimeElapsed      = 0.0f;
        #endregion

        //-----------------------------------------------------------------
        #region PRIVATE_METHODS
        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal(ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
		                                           ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            OnMoveEvent += new FSMCharController.FSMCharControllerMoveEvent(MoveCommand);
            OnJumpEvent += new FSMCharController.FSMCharControllerJumpEvent(JumpCommand);

            // Snaps the position once at setup. Later frames do not move the character.
            Vector3 vSnapPos    = GetSnapPosForGrab();
            Position            = vSnapPos;

            m_oTargetTransform.position    = Position;

            m_fTimeElapsed      = 0.0f;
	    }

        void MoveCommand (Vector3 vPosition)
        {
            // If we're using a touch screen, we need a special interaction for drop
            if (!UsingVS)
            {
                SetTrigger(mk_sGoToDrop);
            }
        }

        void JumpCommand (FSMCharController.JumpDirection eDirection)
        {
            // Jumping away from the grab leaves it. For example, grab x 5, character x 4 and a
            // LEFT jump trigger the jump. A jump toward the grab climbs, and only when climbing is
            // allowed.
            if (  (eDirection == FSMCharController.JumpDirection.LEFT && CurrentGrab.transform.position.x > Position.x) ||
                  (eDirection == FSMCharController.JumpDirection.RIGHT && CurrentGrab.transform.position.x < Position.x) )
            {
                SetTrigger(mk_sGoToJump);
            }
            else if (CurrentGrab.ClimbAllowed)
            {
                SetTrigger(mk_sGoToClimbUp);
            }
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
            base.ExitBegin();
            Reset();
        }

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToClimbUp);
            m_oAnimator.ResetTrigger(mk_sGoToJump);
            m_oAnimator.ResetTrigger(mk_sGoToDrop);
        }

        private void CheckVSMoveInteraction()
        {
            // Stick input is ignored until the delay has passed.
            if (m_fTimeElapsed < m_fTimeBeforeConsiderVSMoveCommands)
            {
                return;
            }

            // Priority is for climb that can happens only if the point is available
            if (CurrentGrab.ClimbAllowed &&
                VSDirection.y > m_fMinYValueForClimbUp)      
            {
                SetTrigger(mk_sGoToClimbUp);
            }
            else if(VSDirection.y < m_fMinYValueForDropDown)
            {
                SetTrigger(mk_sGoToDrop);
            }
            else if (CurrentGrab.ClimbAllowed)
            {
                // Pushing the stick past the x threshold toward the grab also climbs. For example,
                // stick x 0.5 > 0.3 with the grab to the right triggers ClimbUp.
                if ( ((VSDirection.x > m_fMinXValueForMoveDir) && (CurrentGrab.transform.position.x > Position.x)) ||
                     ((VSDirection.x < -m_fMinXValueForMoveDir) && (CurrentGrab.transform.position.x < Position.x)) )
                {
                    SetTrigger(mk_sGoToClimbUp);
                }
            }
            // else nothing
        }

        private void InternalUpdateState()
        {
            // For blending between falling and grab tilt
            m_oCharRotation.UpdateComponent(Time.deltaTime);

            // VS Update timer
            if (UsingVS)
            {
                m_fTimeElapsed += Time.deltaTime;
                CheckVSMoveInteraction();            
            }
        }

        private Vector3 GetSnapPosForGrab()
        {
            Vector3 vSnapPos        = Position;

            Collider oGrabCollider  = CurrentGrab.GetComponent<Collider>();

            // The grab y terms cancel out, leaving the grab collider's y half-height minus the
            // character grab collider's y half-height. For example, 0.5 - 0.2 gives 0.3.
            float   fOffsetY        = (CurrentGrab.transform.position.y + oGrabCollider.bounds.extents.y) - 
                                      (CurrentGrab.transform.position.y + m_oCharGrabCollider.bounds.extents.y);
			
            // Aligns the top of the character's grab collider with the top of the grab. For
            // example, grab y 10, offset 0.3 and a collider local y of 1.5 give 10 + 0.3 - 1.5 =
            // 8.8.
            vSnapPos.y      = (CurrentGrab.transform.position.y + fOffsetY) - m_oCharGrabCollider.transform.localPosition.y;

            // Places the character beside the grab on the side it came from. The gap is the
            // collider's local z plus the grab's x half-width plus the character collider's z
            // half-width. For example, with the grab at x 5 and values 0.3, 0.5 and 0.2, snap x is
            // 5 - 1.0 = 4.0.
            vSnapPos.x      = (CurrentGrab.transform.position.x > Position.x) ? 
                CurrentGrab.transform.position.x - m_oCharGrabCollider.transform.localPosition.z - oGrabCollider.bounds.extents.x - m_oCharGrabCollider.bounds.extents.z:
                CurrentGrab.transform.position.x + m_oCharGrabCollider.transform.localPosition.z + oGrabCollider.bounds.extents.x + m_oCharGrabCollider.bounds.extents.z;

            return vSnapPos;
        }
        #endregion
    }
}
