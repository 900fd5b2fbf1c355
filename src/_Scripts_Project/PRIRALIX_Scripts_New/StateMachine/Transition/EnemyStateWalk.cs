/*
 * Walks a generic enemy between two path points, with gravity applied on y, and stops to hit when
 * the tramp touches its trigger. Setup configures CharMoveOnAxe, turns off the gravity parent
 * change, subscribes to the finish, forward-collision and tramp enter and update events, aims at
 * the next path point and starts a looping walk sound if none is held. Each interpolated step runs
 * gravity and then movement, writes x and y to the transform and checks for a collision ahead.
 * ExitBegin unsubscribes every handler and stops the sound.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyStateWalk : FSMEnemyState 
	{
		const string mk_sState = "EnemyWalk";
		const string mk_sGoToTurn = "TurnFromWalk";
		const string mk_sGoToHit = "HitFromWalk";

		[Header("Setup")]
		[SerializeField]
		protected FSMTrampController m_oTrampController = null;


		[Header("Components")]
		[SerializeField]
		protected CharMoveOnAxe m_oCharMove = null;

		[SerializeField]
		protected CharGravity m_oCharGravity = null;


		[Header("Collision")]
		[SerializeField]
		protected CharCollision m_oCharCollision = null;

		[SerializeField]
		protected TriggeredByTrampWithStay m_oTriggByTramp = null;

		[Header("SFX")]
		[SerializeField]
		protected GameObject m_oSkinnedMesh;
		/// <summary>
		/// -1 means no walk sound is held. The check in setup avoids starting a second sound while
		/// an id is still stored.
		/// </summary>
		private int m_iSFXID = -1;

		protected override void SetupStateType() 
		{
			m_sState = mk_sState;
		}

		protected override void SetupStateInternal()
		{
			m_oCharMove.Speed			= Speed.x;
			m_oCharMove.Acceleration	= Acceleration.x;
			m_oCharMove.Position		= Position.x;
			m_oCharGravity.NeedParentChange = false;

			m_oCharMove.OnFinishMoving += MovingFinished;
			m_oCharCollision.OnCollisionForward += CollidedForward;
			m_oTriggByTramp.OnTriggerTrampEnter += CollidedWithTramp;
			// Subscribed to both enter and update, so a tramp that stays inside the trigger keeps
			// requesting the hit, not only on first contact.
			m_oTriggByTramp.OnTriggerTrampUpdate += CollidedWithTramp;

			PointToReach = m_oEnemyData.m_aoPathPoints[m_oEnemyData.m_iNextPoint].position;
			m_oCharMove.MoveToPoint(PointToReach.x);

			if (m_iSFXID == -1)
			{
				m_iSFXID = m_oEnemyData.m_oSFXManager.Play(SFXEnum.ENEMY_CRYSTAL_WALK, m_oSkinnedMesh.transform, true);
			}
		}
			
		public override void UpdateTransitionIn()
		{
			InternalUpdateState();
		}

		public override void UpdateState ()
		{
			InternalUpdateState();
		}

		public override void ExitBegin()
		{
			m_oCharMove.OnFinishMoving -= MovingFinished;
			m_oCharCollision.OnCollisionForward -= CollidedForward;
			m_oTriggByTramp.OnTriggerTrampEnter -= CollidedWithTramp;
			m_oTriggByTramp.OnTriggerTrampUpdate -= CollidedWithTramp;

			if (m_iSFXID != -1)
			{
				// Stops the sound with the same enum and id it was started with, then resets the
				// id so the next setup starts a fresh sound.
				m_oEnemyData.m_oSFXManager.Stop(SFXEnum.ENEMY_CRYSTAL_WALK, m_iSFXID, false);
				m_iSFXID = -1;
			}

			Reset();
			base.ExitBegin();
		}

		public override void Reset()
		{
			m_oAnimator.ResetTrigger(mk_sGoToTurn);
			m_oAnimator.ResetTrigger(mk_sGoToHit);
		}

		protected override void InterpolatedUpdate(float fDeltaTime)
		{
			// The gravity center follows the transform, and gravity runs before movement, so
			// UpdateCharPosition reads fresh y and x values.
			m_oCharGravity.Center = m_oTargetTransform.position;


			m_oCharGravity.UpdateComponent(fDeltaTime);
			m_oCharMove.UpdateComponent(fDeltaTime);
			UpdateCharPosition();

			m_oCharCollision.CheckCollisionForward(Position, m_oTargetTransform.up, m_oCharMove.Speed);
		}

		private void InternalUpdateState()
		{
			m_oCharMove.Position = m_oTargetTransform.position.x;

			UpdateInterpolation(mk_fMaxDT);
		}

		private void UpdateCharPosition()
		{
			Vector3 oPosition = m_oTargetTransform.position;
			oPosition.x = m_oCharMove.Position;
			oPosition.y = m_oCharGravity.Position;
			Position = oPosition;

			m_oTargetTransform.position = Position;
		}

		protected void CollidedForward(float fValidX)
		{
			Vector3 oPosition = m_oTargetTransform.position;
			m_oCharMove.Position = fValidX;
			oPosition.x = m_oCharMove.Position;
			oPosition.y = m_oCharGravity.Position;
			Position = oPosition;

			m_oTargetTransform.position = Position;

			m_oCharMove.StopNow();

			GoToTurn();
		}
		private void GoToTurn()
		{
			// While a trigger request is pending, the path index stays the same and only the turn
			// trigger is set.
			if(!m_oEnemyData.TriggerRequest) 
				NextPathPoint();

			SetTrigger(mk_sGoToTurn);
		}

		private void GoToHit (){
			SetTrigger (mk_sGoToHit);
		}

		protected void MovingFinished()
		{
			GoToTurn();
		}

		private void CollidedWithTramp()
		{
			// A dead tramp is ignored, so the enemy keeps walking instead of stopping to hit.
			if (!m_oTrampController.IsDead)
			{
				m_oCharMove.StopNow();
				GoToHit ();
			}

		}
			
		private void NextPathPoint()
		{
			// This only flips the index and does not set PointToReach. The new point is read from
			// the data at the next SetupStateInternal.
			m_oEnemyData.m_iNextPoint = 1 - m_oEnemyData.m_iNextPoint;
		}
	}
}
