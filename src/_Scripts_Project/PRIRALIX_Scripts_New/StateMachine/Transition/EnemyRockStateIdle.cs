/*
 * Keeps the rock idle while it is out of range. During transition-in and during updates, it fires
 * the inside trigger as soon as the shared range flag is set. A following float sound plays from
 * entry end until exit begin.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockStateIdle : EnemyStateDelay 
	{
		const string mk_sState = "EnemyRockIdle";
		const string mk_sGoToInside = "InsideFromIdle";

		private FSMRockData m_oRockData = null;

		[Header("Sound settings")]
		[SerializeField]
		private string m_sSound_sfx_enemy3_float = "sfx_enemy3_float";

		protected override void SetupStateType() 
		{
			base.SetupStateType();
			m_sState = mk_sState;
		}

		protected override void SetupStateInternal()
		{
			// Assigned before the base setup and set to null on exit, so this reference is valid
			// only between setup and exit.
			m_oRockData = m_oEnemyData as FSMRockData;

			base.SetupStateInternal();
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

		public override void ExitBegin()
		{
			AudioManager.Stop3DSound(m_sSound_sfx_enemy3_float, m_oTargetTransform);
			m_oRockData = null;
			Reset();
			base.ExitBegin();
		}

		public override void Reset()
		{
			m_oAnimator.ResetTrigger(mk_sGoToInside);
		}

		private void InternalUpdateState()
		{
			if(m_oRockData.m_bInsideMaxShotDistance) 
			{
				SetTrigger(mk_sGoToInside);
			}
		}
	}
}
