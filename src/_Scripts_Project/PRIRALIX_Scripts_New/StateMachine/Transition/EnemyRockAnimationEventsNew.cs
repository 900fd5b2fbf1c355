/*
 * Gives the Animator methods to call as animation events, but every body is empty, so each call
 * does nothing.
 */
using UnityEngine;

namespace PRIRALIX
{
	public class EnemyRockAnimationEventsNew : MonoBehaviour
	{
		private void FinishedTurn()
		{
			
		}

		private void ShootRock()
		{
			
		}

		private void StartHit()
		{
			
		}

		private void EnemyRockHitAnimFinished()
		{
			
		}

		private void ChooseAfterOpen()
		{
		}
	}

}
