/*
 * Passes sun hits on this eye object to the boss, and only while that eye is not yet marked as
 * shot.
 */
using UnityEngine;

public class FinalBossHitTrigger : SunReactiveElement
{
	[SerializeField]
	private FinalBoss m_oFinalBoss;
	
	public override void HitBySun(Vector3 vHitPoint)
	{
		base.HitBySun(vHitPoint);
		
		if (!m_oFinalBoss.IsEyeShot(gameObject)) m_oFinalBoss.ShotEye(gameObject);
	}

	public override bool CanManipulateCollider()
	{
		return false;
	}
}
