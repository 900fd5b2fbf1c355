/*
 * Names the rock's boot state and, whenever the enemy behaviour is reset, deactivates the assigned
 * grab platform object.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockStateBoot : EnemyStateBoot 
	{
		const string mk_sState = "EnemyRockBoot";

		[SerializeField]
		private GameObject m_oPlatformGrab = null;

		protected override void SetupStateType() 
		{
			base.SetupStateType();
			m_sState = mk_sState;
		}

		protected override void InternalResetEnemyBehaviour()
		{
			m_oPlatformGrab.SetActive(false);
		}
	}
}
