/*
 * Moves the character up and down TargetLadder along y through CharMoveOnAxe and picks how it
 * leaves: idle on the ladder, out at the bottom, over the top to one side, or by jumping.
 * InternalGoToPoint maps a touch target to a step, the bottom, or the top exit. Stick input climbs
 * one step at a time and re-reads the stick each time a move finishes. InternalUpdateState moves
 * the character every frame and watches the ground and top limits.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class CharStateStairsClimb : FSMCharState {

		#region STATE MACHINE CONSTS 
		// Transition to other states
		const string mk_sGoToLadderIdle 		= "StairsClimbToIdle";
		const string mk_sGoToJump				= "StairsOutJump";
		const string mk_sExitLadderDown			= "StairsOutDown";
		const string mk_sExitLadderUpLeft		= "StairsOutUpLeft";
		const string mk_sExitLadderUpRight		= "StairsOutUpRight";
		#endregion

		#region CONSTS
		// Returns to FSM
		const string mk_sState 					= "CharStairsClimb";
		#endregion

		#region INSPECTOR FIELDS
		[Header("Components")]
		[SerializeField]
		CharMoveOnAxe m_oStairsMove		= null;
		[SerializeField]
		CharGravity m_oCharGravity		= null;
		[SerializeField]
		Collider m_oCharCollider		= null;

		[Header("Tuning Virtual Stick")]
		[SerializeField]
		private float m_fMinYStickValuForMove		= 0.5f;
		#endregion

		#region FIELDS
		/// <summary>
		/// Height of the floor below the ladder's top point; climbing down to it ends the climb.
		/// </summary>
		float m_fGroundY				= default;

		// Gets information about action after moving
		bool	m_bExitTopRequest		= false;
		/// <summary>
		/// Set by InternalGoToPoint when the target is above the ladder's middle; read when the
		/// move finishes.
		/// </summary>
		bool	m_bExitTopRequestLeft	= false;
		#endregion

		#region FUNCTIONS
		protected override void SetupStateType ()
		{
			// Only additive state changes
			m_sState 	= mk_sState;
		}
		
		protected override void SetupStateInternal (
			ref FSMCharController.FSMCharControllerMoveEvent OnMoveEvent,
			ref FSMCharController.FSMCharControllerJumpEvent OnJumpEvent
		){

			OnMoveEvent += MoveCommand;
			OnJumpEvent += JumpCommand;
			
			m_oStairsMove.OnFinishMoving 	+= MovingFinished;
			// The ground height is the top point's y less that point's distance to the ground
			// below it.
			m_oStairsMove.Position 			= Position.y;

			// Get ground position discounting height
			m_fGroundY = TargetLadder.TopPoint.y - m_oCharGravity.GetDistanceFromGround(TargetLadder.TopPoint , false, out GameObject oCharFloor);
			
			// Movement starts at once: with the stick from its current direction, with touch
			// toward PointToReach.
			if (UsingVS) CheckVSMoveDirection();
			else InternalGoToPoint();			
		}

		void MoveCommand(Vector3 vPosition){
			if (m_bTriggerChangeRequested)
				return;

			if (!UsingVS) InternalGoToPoint();
		}

		void JumpCommand(FSMCharController.JumpDirection eDirection){
			if (m_bTriggerChangeRequested)
				return;

			// A touch jump whose target lies on the ladder just climbs. Anything else leaves by
			// jumping, with LastGroundedHeight set to the current y so the jump's drop checks
			// measure from here.
			if (!UsingVS && TargetLadder.IsPointInLadder(PointToReach))
				InternalGoToPoint();
			else {
				// Exit Jump!
				LastGroundedHeight	= Position.y;
				SetTrigger(mk_sGoToJump);
			}
		}
		
		public override void UpdateTransitionIn ()	{
			InternalUpdateState();
		}

		public override void UpdateState ()	{
			InternalUpdateState();

		}

		public override void ExitBegin ()	{
			base.ExitBegin ();

			m_oStairsMove.OnFinishMoving -= MovingFinished;
		}

		public override void Reset ()
		{
			m_oAnimator.ResetTrigger(mk_sGoToLadderIdle		);
			m_oAnimator.ResetTrigger(mk_sGoToJump			);
			m_oAnimator.ResetTrigger(mk_sExitLadderDown		);
			m_oAnimator.ResetTrigger(mk_sExitLadderUpLeft	);
			m_oAnimator.ResetTrigger(mk_sExitLadderUpRight	);
		}

		/// <summary>
		/// With the stick, climbing continues step by step while it is held; with touch, the
		/// finished move leads to either the top exit or idle.
		/// </summary>
		void MovingFinished ()
		{
			if (UsingVS)
				CheckVSMoveDirection ();
			else
				CheckMoveFinishedTouchGesture();
		}

		void CheckMoveFinishedTouchGesture(){
			// Check where to go... idle or to exit ladder
			if (m_bExitTopRequest) {
				if (m_bExitTopRequestLeft) {
					AnimationPointToReach	= TargetLadder.SnapPointUpLeftPos;
					SetTrigger(mk_sExitLadderUpLeft);
				}else{
					AnimationPointToReach	= TargetLadder.SnapPointUpRightPos;
					SetTrigger(mk_sExitLadderUpRight);
				}
			}
			else {
				SetTrigger(mk_sGoToLadderIdle);
			}
		}

		void InternalUpdateState ()	{
			// Movement stops once a trigger is pending.
			if (m_bTriggerChangeRequested)
				return;

			m_oStairsMove.UpdateComponent(Time.deltaTime);
			UpdateCharPosition();

			// Check to go to idle
			if (m_oStairsMove.Speed <= 0 && Position.y <= m_fGroundY) {
				// Moving down or stopped at or below the ground height snaps the character to the
				// ground and exits at the bottom.
				Vector3 vPos	= Position;
				vPos.y			= m_fGroundY;

				m_oTargetTransform.position = Position  = vPos;

				SetTrigger(mk_sExitLadderDown);
				return;
			}

			// check if we have to exit car when goes beyond the top!!
			if (UsingVS && m_oStairsMove.Speed >=0 && TargetLadder.TopPoint.y < Position.y) {
				// With the stick, climbing past the top point goes to ladder idle.
				SetTrigger(mk_sGoToLadderIdle);
			}
		}

		void UpdateCharPosition ()
		{
			Vector3 v				= m_oTargetTransform.position;
			v.y 					= m_oStairsMove.Position;
			Position 				= v;

			m_oTargetTransform.position = Position;
		}

		/// <summary>
		/// A target on the ladder snaps to the nearest step, one above MiddlePoint goes to the top
		/// with an exit request, and one below goes to the bottom, each lowered by one collider
		/// height. The exit goes right when the target is right of the ladder and the right is
		/// open, or when the left is closed; otherwise it goes left.
		/// </summary>
		void InternalGoToPoint ()
		{
			Vector3 vRealPointToReach	= PointToReach;
			m_bExitTopRequest		= false;

			if (TargetLadder.IsPointInLadder(PointToReach))
				vRealPointToReach.y = TargetLadder.GetNearestStepSnapPoint(PointToReach).y - m_oCharCollider.bounds.size.y;
			else if (PointToReach.y > TargetLadder.MiddlePoint) {
				vRealPointToReach.y = TargetLadder.TopPoint.y - m_oCharCollider.bounds.size.y;

				m_bExitTopRequest	= true;

				// Quick - just check which side is open!!
				if (( PointToReach.x > TargetLadder.transform.position.x && !TargetLadder.NoExitRight) || TargetLadder.NoExitLeft)
					m_bExitTopRequestLeft	= false;
				else
					m_bExitTopRequestLeft	= true;
			}
			else
				vRealPointToReach.y = TargetLadder.BottomPoint.y - m_oCharCollider.bounds.size.y;

			PointToReach			= vRealPointToReach;

			m_oStairsMove.MoveToPoint(PointToReach.y);
		}

		void CheckVSMoveDirection ()
		{
			// Step lookups use head height (position plus collider height), and the result is
			// lowered back by that height; a stick within the threshold either way goes to idle.
			if (VSDirection.y > m_fMinYStickValuForMove) {
				Vector3 vPos	= Position;
				vPos.y			+= m_oCharCollider.bounds.size.y;
				vPos.y 			= TargetLadder.GetNextStepStapPointUp(vPos).y - m_oCharCollider.bounds.size.y;
				PointToReach	= vPos;

				m_oStairsMove.MoveToPoint(PointToReach.y);
			}
			else if (VSDirection.y < -m_fMinYStickValuForMove) {
				Vector3 vPos	= Position;
				vPos.y			+= m_oCharCollider.bounds.size.y;
				vPos.y 			= TargetLadder.GetPrevStepStapPointDown(vPos).y - m_oCharCollider.bounds.size.y;
				PointToReach	= vPos;

				m_oStairsMove.MoveToPoint(PointToReach.y);
			}
			else{
				// Called in transition of trigger input
				SetTrigger(mk_sGoToLadderIdle);
			}

		}
		#endregion
	}
}
