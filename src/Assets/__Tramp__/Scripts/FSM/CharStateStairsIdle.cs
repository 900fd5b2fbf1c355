/*
 * Holds a character standing still on a ladder and chooses which animator trigger moves it on:
 * back to climbing, a jump, or an exit at the bottom or at the top to the left or right. Setup
 * hooks MoveCommand and JumpCommand into the controller's move and jump events and caches the
 * ground height under the character, which later decides whether a downward request leaves the
 * ladder. When UsingVS is set, every update reads VSDirection through ComputeMoveVS; otherwise
 * decisions come from the move and jump events. On that event path, EnterEnd starts a climb by
 * itself if the stored PointToReach is still far away vertically.
 */
using UnityEngine;
using PRIRALIX;

namespace PRIRALIX
{
    /// <summary>
    /// Char State Stairs Idle. 
    /// </summary>
    public class CharStateStairsIdle : FSMCharState
    {
        /// <summary>
        /// Animator trigger names; Reset clears each of these five so that none stays set after the
        /// state is left.
        /// </summary>
        private const string mk_sGoToClimbLadder    = "StairsIdleToClimb";
        private const string mk_sGoToJump           = "StairsOutJump";
        private const string mk_sExitLadderDown     = "StairsOutDown";
        private const string mk_sExitLadderUpLeft   = "StairsOutUpLeft";
        private const string mk_sExitLadderUpRight  = "StairsOutUpRight";
        private const string mk_sState              = "CharStairsIdle";
        
        #region PROTECTED_METHODS_STATE_ROOT 

        protected override void SetupStateType()
        {
            m_sState = mk_sState;
        }

        protected override void SetupStateInternal( 
            ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent, 
            ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent)
        {
            OnMoveEvent += MoveCommand;
            OnJumpEvent += JumpCommand;

            // Cleared on every setup so that EnterEnd can auto-climb only if no move command
            // arrives while the state is still entering.
            m_bMoveCommandReceived = false;
            
            GameObject oGroundObject;
            // Ground height is the current height minus the distance down to the ground, e.g.
            // Position.y 3.0 with a distance of 2.8 gives 0.2; the ground object itself is not
            // used.
            m_fGroundY = Position.y - m_oCharGravity.GetDistanceFromGround(Position, false, out oGroundObject);
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_TRANSITION
        
        public override void UpdateTransitionIn()
        {
            InternalUpdateState();
        }

        #endregion

        #region PROTECTED_METHODS_STATE_IN_ENDED

        public override void UpdateState()
        {
            InternalUpdateState();
        }

        public override void EnterEnd()
        {    
            // Only on the event path, and only when no move command has come in during entry.
            if(!UsingVS && !m_bMoveCommandReceived)
            {
                // For example, PointToReach.y 4.0 and Position.y 3.0 differ by 1.0, which is more
                // than the default 0.5, so a climb starts; the flag is set first so this fires
                // only once.
                if(Mathf.Abs(Position.y - PointToReach.y) > m_fMinDistanceToAutoMove)
                {
                    m_bMoveCommandReceived = true;
                    
                    SetTrigger(mk_sGoToClimbLadder);
                }
            }
        }

        #endregion

        #region PROTECTED_METHODS_EXIT

        public override void Reset()
        {
            m_oAnimator.ResetTrigger(mk_sGoToClimbLadder);
            m_oAnimator.ResetTrigger(mk_sGoToJump);
            m_oAnimator.ResetTrigger(mk_sExitLadderDown);
            m_oAnimator.ResetTrigger(mk_sExitLadderUpLeft);
            m_oAnimator.ResetTrigger(mk_sExitLadderUpRight);
        }

        #endregion

        #region PRIVATE_METHODS
        
        private void InternalUpdateState()
        {
            // Stick input is ignored once m_bTriggerChangeRequested is set, so no second trigger
            // follows a requested change.
            if (UsingVS && !m_bTriggerChangeRequested)
            {
                ComputeMoveVS();
            }
        }

        /// <summary>
        /// Move events are ignored when UsingVS is set; the stick is polled in the update instead.
        /// </summary>
        private void MoveCommand(Vector3 vPosition)
        {
            if (!UsingVS)
            {
                MoveCommandTouchGesture(vPosition);
            }
        }

        /// <summary>
        /// Is the Move Command from the Input
        /// </summary>
        private void MoveCommandTouchGesture(Vector3 vPosition)
        {
            // Marks that a move arrived, which stops EnterEnd from auto-climbing.
            m_bMoveCommandReceived  = true;

            float fDistanceFromGround   = Position.y - m_fGroundY;

            // The test uses the PointToReach already stored, before MoveOnLadder replaces it with
            // a step snapped from vPosition.
            if(TargetLadder.IsPointInLadder(PointToReach))
            {
                MoveOnLadder(vPosition, fDistanceFromGround);
            }
            else
            {
                MoveOutOfLadder(fDistanceFromGround);
            }
        }

        /// <summary>
        /// Compute the Move Virtual Stick
        /// </summary>
        private void ComputeMoveVS()
        {
			float fDistanceFromTopLadder = TargetLadder.TopPoint.y - Position.y;

            // Climbing is only started when more than 1.0 of ladder remains above, e.g. top 10.0
            // and position 8.5 give 1.5; near the top an up push does nothing here and only the
            // sideways exits below apply.
            if ((fDistanceFromTopLadder > m_fMinDistanceForMoveUpVS) && (VSDirection.y > m_fMinYStickValuForMove))
            {
                SetTrigger(mk_sGoToClimbLadder);
            }
            else if (VSDirection.y < -m_fMinYStickValuForMove)
            {
				// A downward push within 0.2 of the cached ground snaps to the ground and exits;
				// higher up it climbs instead.
				float fDistance = Position.y - m_fGroundY;
				if(fDistance <= m_fMinDistanceFromGround)
				{
					Vector3 groundPosition = Position;
					groundPosition.y = m_fGroundY;
					
					// Transform and Position are both written so they agree before the exit
					// trigger fires.
					m_oTargetTransform.position = groundPosition;
					Position = groundPosition;
					
					SetTrigger(mk_sExitLadderDown);
				}
				else
				{
					SetTrigger(mk_sGoToClimbLadder);
				}
            }

            // A separate test, not an else branch: near the top, a sideways push beyond 0.5 picks
            // an exit side unless the ladder blocks that side, with left checked first.
            if(fDistanceFromTopLadder < m_fMinDistanceForMoveUpVS)
            {
                if(VSDirection.x < -m_fMinXStickValuForToExit && !TargetLadder.NoExitLeft)
                {
                    // The exit target is stored before the trigger fires.
                    AnimationPointToReach = TargetLadder.SnapPointUpLeftPos;
                    
                    SetTrigger(mk_sExitLadderUpLeft);
                }
                else if(VSDirection.x > m_fMinXStickValuForToExit && !TargetLadder.NoExitRight)
                {
                    AnimationPointToReach = TargetLadder.SnapPointUpRightPos;
                    
                    SetTrigger(mk_sExitLadderUpRight);
                }
            }
        }

        /// <summary>
        /// Snaps the target to the nearest step, then climbs only for a tap below the character,
        /// more than 0.2 above the ground, whose snapped step is more than 0.5 away; other taps
        /// only update PointToReach.
        /// </summary>
        private void MoveOnLadder( Vector3 vPosition, float fDistanceFromGround)
        {
            PointToReach    = TargetLadder.GetNearestStepSnapPoint(vPosition);

            if (vPosition.y < Position.y && fDistanceFromGround > m_fMinDistanceFromGround)
            {
                if(Mathf.Abs(PointToReach.y - Position.y) > m_fMinDistanceForMoveDown)
                {
                    SetTrigger(mk_sGoToClimbLadder);
                }
            }
        }
        /// <summary>
        /// Within 0.2 of the ground it drops to the ground and exits down; within 2.0 of the top it
        /// exits toward the side of the ladder's x where PointToReach lies; elsewhere it climbs. A
        /// target exactly at the ladder's x, or on a blocked side, fires nothing.
        /// </summary>
        private void MoveOutOfLadder(float fDistanceFromGround)
        {
			if(fDistanceFromGround <= m_fMinDistanceFromGround)
			{
				Vector3 groundPosition = Position;
				groundPosition.y = m_fGroundY;
				
				m_oTargetTransform.position = groundPosition;
				Position = groundPosition;
				
				SetTrigger(mk_sExitLadderDown);
			}
			else
			{
				float fDistanceFromTopLadder = TargetLadder.TopPoint.y - Position.y;
				if(fDistanceFromTopLadder < m_fMinDistanceForMoveUp)
				{
					if(PointToReach.x < TargetLadder.transform.position.x && !TargetLadder.NoExitLeft)
					{
						AnimationPointToReach = TargetLadder.SnapPointUpLeftPos;
						
						SetTrigger(mk_sExitLadderUpLeft);
					}
					else if(PointToReach.x > TargetLadder.transform.position.x && !TargetLadder.NoExitRight)
					{
						AnimationPointToReach = TargetLadder.SnapPointUpRightPos;
						
						SetTrigger(mk_sExitLadderUpRight);
					}
				}
				else
				{
					SetTrigger(mk_sGoToClimbLadder);
				}
			}
        }
        /// <summary>
        /// On the event path with a target inside the ladder, a jump acts as a climb request when
        /// the snapped step is more than 2.0 away; with UsingVS set, or with a target outside the
        /// ladder, it records the current height and jumps.
        /// </summary>
        private void JumpCommand(FSMCharController.JumpDirection eDirection)
        {
            if (!UsingVS && TargetLadder.IsPointInLadder(PointToReach))
            {
                PointToReach    = TargetLadder.GetNearestStepSnapPoint(PointToReach);

                if (Mathf.Abs(PointToReach.y - Position.y) > m_fMinDistanceForMoveUp)
                {
                    SetTrigger(mk_sGoToClimbLadder);
                }
            }
            else
            {
                LastGroundedHeight = Position.y;

                SetTrigger(mk_sGoToJump);
            }
        }

        #endregion

        #region INSPECTOR_PROPERTIES

        [Header("Components"), SerializeField]
        private CharGravity m_oCharGravity;
        
        [Header("Tuning Touch Move"), SerializeField]
        private float       m_fMinDistanceToAutoMove        = 0.5f;
        [SerializeField]
        private float       m_fMinDistanceFromGround        = 0.2f;
        [SerializeField]
        private float       m_fMinDistanceForMoveDown       = 0.5f;
        [SerializeField]
        private float       m_fMinDistanceForMoveUp         = 2.0f; 
        
        [Header("Tuning Virtual Stick"), SerializeField]
        private float       m_fMinYStickValuForMove         = 0.5f;
		[SerializeField]
		private float       m_fMinXStickValuForToExit       = 0.5f;
        [SerializeField]
        private float       m_fMinDistanceForMoveUpVS       = 1.0f;

        #endregion

        #region PRIVATE_MEMBERS

        /// <summary>
        /// Set by any move event or by the auto-climb; only read in EnterEnd.
        /// </summary>
        private bool    m_bMoveCommandReceived;

        /// <summary>
        /// Ground height cached at setup; not refreshed while in this state.
        /// </summary>
        private float   m_fGroundY;

        #endregion
    }
}
