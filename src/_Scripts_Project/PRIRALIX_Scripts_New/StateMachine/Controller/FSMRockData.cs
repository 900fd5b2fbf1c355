/*
 * Adds two rock flags to the shared enemy data: one for shot range and one for skipping the shot
 * delay.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class FSMRockData : FSMEnemyData 
	{
		public bool m_bInsideMaxShotDistance = false;
		public bool m_bIgnoreDelayBetweenShots = false;
	}
}
