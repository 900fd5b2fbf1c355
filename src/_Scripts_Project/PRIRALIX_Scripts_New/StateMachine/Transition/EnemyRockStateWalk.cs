/*
 * Walks the rock between its two path points along x until the tramp comes within shot range.
 * Setup copies speed, acceleration and position into CharMoveOnAxe, hooks the finish and
 * forward-collision events, and sends the rock toward m_aoPathPoints[m_iNextPoint]. Each
 * interpolated step advances the mover, writes the new x to the transform and checks for a
 * blocking collision ahead. Reaching the point or hitting something switches the target and
 * requests a turn; coming into range stops the movement and triggers the inside state.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockStateWalk : FSMEnemyState 
	{
		const string mk_sGoToInsideAggroArea = "InsideFromWalk";
		const string mk_sGoToTurn = "TurnFromWalk";
		const string mk_sState = "EnemyRockWalk";

		[SerializeField]
		[Header("Components")]
		protected CharMoveOnAxe m_oCharMove = null;

		[SerializeField]
		protected CharRotation m_oCharRotation = null;


		[SerializeField]
		protected CharCollision m_oCharCollision = null;

		private FSMRockData m_oRockData = null;

		[Header("Sound settings")]
		[SerializeField]
		private string m_sSound_sfx_enemy3_float = "sfx_enemy3_float";

		protected override void SetupStateType() 
		{
			m_sState = mk_sState;
		}

		protected override void SetupStateInternal()
		{
			m_oRockData = m_oEnemyData as FSMRockData;

			m_oCharMove.Speed			= Speed.x;
			m_oCharMove.Acceleration	= Acceleration.x;
			m_oCharMove.Position		= Position.x;

			m_oCharMove.OnFinishMoving += MovingFinished;
			m_oCharCollision.OnCollisionForward += CollidedForward;


			// The index must be 0 or 1, because NextPathPoint flips it with 1 - index.
			PointToReach = m_oRockData.m_aoPathPoints[m_oRockData.m_iNextPoint].position;
			m_oCharMove.MoveToPoint(PointToReach.x);
		}

		public override void UpdateTransitionIn()
		{
			InternalUpdateState();
		}

		public override void UpdateState ()
		{
			InternalUpdateState();
		}

		public override void EnterEnd()
		{
			base.EnterEnd();
			AudioManager.Play3DSoundAndFollow(m_sSound_sfx_enemy3_float, m_oTargetTransform);
		}

		public override void ExitBegin ()
		{
			// Handlers added in SetupStateInternal are removed here, so a later setup does not
			// subscribe them twice.
			m_oCharMove.OnFinishMoving -= MovingFinished;
			m_oCharCollision.OnCollisionForward -= CollidedForward;
			AudioManager.Stop3DSound(m_sSound_sfx_enemy3_float, m_oTargetTransform);
			Reset();
			base.ExitBegin();
		}

		public override void Reset()
		{		
			m_oAnimator.ResetTrigger(mk_sGoToInsideAggroArea);
			m_oAnimator.ResetTrigger(mk_sGoToTurn);
			base.Reset();
		}

		protected override void InterpolatedUpdate(float fDeltaTime)
		{
			m_oCharMove.UpdateComponent(fDeltaTime);
			UpdateCharPosition();
			m_oCharCollision.CheckCollisionForward(Position, m_oTargetTransform.up, m_oCharMove.Speed);
		}

		private void InternalUpdateState()
		{
			// if enemy is inside the aggro area min shoot distance
			if(m_oRockData.m_bInsideMaxShotDistance) 
			{
				// stop walking
				m_oCharMove.StopNow();
				// change state
				GoToInside();
			}
			else
			{
				// The mover is resynced from the transform before stepping, so the step starts
				// from the transform's current x rather than the mover's last value.
				m_oCharMove.Position = m_oTargetTransform.position.x;
				UpdateInterpolation(mk_fMaxDT);	
			}
		}

		private void UpdateCharPosition()
		{
			Vector3 oPosition = m_oTargetTransform.position;
			oPosition.x = m_oCharMove.Position;
			Position = oPosition;

			m_oTargetTransform.position = Position;
		}

		protected void CollidedForward(float fValidX)
		{
			Vector3 oPosition = m_oTargetTransform.position;
			// Snaps to the x that the collision check reports as valid, then stops and requests a
			// turn.
			m_oCharMove.Position = fValidX;
			oPosition.x = m_oCharMove.Position;
			Position = oPosition;

			m_oTargetTransform.position = Position;

			m_oCharMove.StopNow();

			GoToTurn();
		}

		private void GoToTurn()
		{
			// While a trigger request is pending, the target point stays the same and only the
			// turn trigger is set.
			if(!m_oRockData.TriggerRequest) 
				NextPathPoint();
			SetTrigger(mk_sGoToTurn);
		}
		private void GoToInside()
		{
			SetTrigger(mk_sGoToInsideAggroArea);
		}

		protected void MovingFinished()
		{
			GoToTurn();
		}

		private void NextPathPoint()
		{
			// Toggles between the two points: index 0 becomes 1, and 1 becomes 0.
			m_oRockData.m_iNextPoint = 1 - m_oRockData.m_iNextPoint;
			PointToReach = m_oRockData.m_aoPathPoints[m_oRockData.m_iNextPoint].position;
		}

		private CharRotation.eRotationState GetPointToReachDirection()
		{		

			// A position exactly at the target's x returns RIGHT, because only a strictly larger x
			// returns LEFT.
			if(Position.x > PointToReach.x)
			{
				return CharRotation.eRotationState.LEFT;
			}

			return CharRotation.eRotationState.RIGHT;
		}
	}
}
