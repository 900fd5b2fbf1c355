using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockStateInsideAggroArea : FSMEnemyState 
	{
		const string mk_sInsideAggroArea = "InsideAggroArea";
		const string mk_sGoToTurn = "TurnFromInside";
		const string mk_sGoToHit = "HitFromInside";
		const string mk_sGoToWalk = "WalkFromInside";
		const string mk_sGoToIdle = "IdleFromInside";
		const string mk_sState = "EnemyRockInsideAggroArea";

		[SerializeField]
		[Header("Setup")]
		protected Transform m_tTramp = null;


		[Header("Components")]
		[SerializeField]
		protected CharRotation m_oCharRotation = null;


		[SerializeField]
		[Header("Tuning")]
		protected float m_fDelayTimeBetweenHits;
		private Timer m_oHitTimer;


		private FSMRockData m_oRockData		= null;

		protected override void SetupStateType() 
		{
			m_sState = mk_sState;

			// The timer component is added once at setup and reused on every entry.
			Init();
		}

		protected override void SetupStateInternal()
		{
			m_oRockData = m_oEnemyData as FSMRockData;
		}

		/// <summary>
		/// Only the turn and hit triggers are cleared here.
		/// </summary>
		public override void Reset()
		{		
			m_oAnimator.ResetTrigger(mk_sGoToTurn);
			m_oAnimator.ResetTrigger(mk_sGoToHit);
		}

		public override void EnterEnd ()
		{
			base.EnterEnd();

			// if enemy is inside the max shot range
			if(m_oRockData.m_bInsideMaxShotDistance)
			{			 
				// After a hit that never fired, go straight back to hit. Otherwise, wait
				// m_fDelayTimeBetweenHits before hitting.
				if(m_oRockData.m_bIgnoreDelayBetweenShots)
				{
					GoToHit();
				}
				else
				{		
					// ExitBegin discards this timer, so leaving the state before it elapses
					// cancels the hit.
					m_oHitTimer.Start(m_fDelayTimeBetweenHits, GoToHit);
				}
			}
			// else if the enemy simply don't walk
			else if(m_oRockData.m_bDontWalk)
			{
				GoToIdle();
			}
			// else if enemy is outside the max shot range, then turn around (if needed) and go back to the idle position
			else if(m_oCharRotation.CurrentState != GetTargetDirection(PointToReach.x))
			{
				GoToTurn();
			}
			// else if the previous walk was stopped (by any custom transition), then start waling back again
			else
			{
				GoToWalk();
			}
		}

		public override void ExitBegin()
		{
			m_oHitTimer.Discard();
			m_oRockData = null;
			Reset();
			base.ExitBegin();
		}

		public override void UpdateTransitionIn()
		{
			InternalUpdateState();
		}

		public override void UpdateState ()
		{
			InternalUpdateState();
		}

		public override void Pause()
		{
			base.Pause();

			m_oHitTimer.Pause();
		}

		public override void UnPause()
		{
			base.UnPause();

			m_oHitTimer.UnPause();
		}

		private void Init()
		{			
			m_oHitTimer = gameObject.AddComponent<Timer>();			
		}

		/// <summary>
		/// In range, this only handles turning. A hit is only requested from EnterEnd, so each
		/// further hit needs the state to be entered again.
		/// </summary>
		private void InternalUpdateState()
		{

			// if inside aggro area, and the maximum shot range
			if(m_oRockData.m_bInsideMaxShotDistance)
			{				
				// if Tramp is left/right of me and I'm Rotation-Right/Left, turn around!
				if(m_oCharRotation.CurrentState != GetTargetDirection(m_tTramp.position.x))
				{
					GoToTurn();
				}

				if(m_bDebug)
					DrawDebugRay(Color.green);
			}

			// if enemy is outside the max shot range
			else 
			{		
				// if the enemy simply don't walk
				if(m_oRockData.m_bDontWalk)
				{
					GoToIdle();
				}
				else if(m_oCharRotation.CurrentState != GetTargetDirection(PointToReach.x))
				{
					GoToTurn();
				}
				// if the previous walk was stopped (by any custom transition), then start waling back again
				else
				{
					GoToWalk();
				}
			}
		}

		private void GoToTurn()
		{
			SetTrigger(mk_sGoToTurn);
		}

		private void GoToHit()
		{
			SetTrigger(mk_sGoToHit);

			if(m_bDebug)
				DrawDebugRay(Color.red, 1f);
		}

		private void GoToWalk()
		{
			SetTrigger(mk_sGoToWalk);
		}

		private void GoToIdle()
		{
			SetTrigger(mk_sGoToIdle);
		}
			
		// this method is for use with an horizontal modifier
		private CharRotation.eRotationState GetTargetDirection(float fTarget)
		{		

			// A target at exactly the same x counts as RIGHT.
			if(Position.x > fTarget)
			{
				return CharRotation.eRotationState.LEFT;
			}

			return CharRotation.eRotationState.RIGHT;
		}

		private void DrawDebugRay(Color oColor, float fDuration = 0)
		{
			// Uses the m_tTramp transform set on this state, not the controller's Tramp reference.
			Debug.DrawRay(m_oTargetTransform.position, (m_tTramp.position - m_oTargetTransform.position).normalized * Vector3.Distance(m_tTramp.position, m_oTargetTransform.position), oColor, fDuration);

		}
	}
}
