using UnityEngine;

/// <summary>
/// Lets sunlight destroy a crystal laser; the IsDestroyed check means repeated hits start the
/// destruction only once.
/// </summary>
public class FinalBoss_CrystalLaserHitTrigger : SunReactiveElement 
{
	[SerializeField] private FinalBoss_CrystalLaser m_oFinalBoss_CrystalLaser = null;
	
	public override void HitBySun(Vector3 vHitPoint)
	{
		base.HitBySun (vHitPoint);

		if (!m_oFinalBoss_CrystalLaser.IsDestroyed) 
		{
			m_oFinalBoss_CrystalLaser.DestroyCrystalLaser();
		}
	}

	public override bool CanManipulateCollider()
	{
		return false;
	}
}
