/*
 * Plays a fixed 3D attack sound at the enemy's transform each time the state is set up; it has no
 * other behaviour.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyStateHit : FSMEnemyState
	{
		private const string	mk_sState				= "EnemyHit";
		private const string	mk_sAttack				= "sfx_enemy1_attack";
		
		protected override void SetupStateType()
		{
			m_sState 				= mk_sState;

		}

		protected override void SetupStateInternal()
		{
			AudioManager.Play3DSound(mk_sAttack, m_oTargetTransform);
		}
	}
}
