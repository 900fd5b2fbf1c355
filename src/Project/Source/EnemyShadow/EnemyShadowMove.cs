/*
 * Movement for the shadow enemy that switches between its normal and chase speeds and does nothing
 * on falling. Awake stores the starting max speed. FollowSpeed and RestoreSpeed set both min and
 * max to one value, so speed is constant in either mode.
 */
using UnityEngine;

public class EnemyShadowMove : BaseMove 
{
	private Vector3 m_v3OrigSpeed;

	[SerializeField]Vector3 m_v3FollowSpeed = Vector3.one*2;

	protected override void Awake()
	{
		base.Awake();
		
		m_v3OrigSpeed = m_v3MaxSpeed;
	}
	
	public override void ResetMove()
	{
		base.ResetMove();
		
		RestoreSpeed();
	}
	
	public void FollowSpeed()
	{
		m_v3MaxSpeed = m_v3MinSpeed = m_v3FollowSpeed;
	}

	public void RestoreSpeed()
	{
		m_v3MaxSpeed = m_v3MinSpeed = m_v3OrigSpeed;
	}

	public override void ReachPoint(Vector3 v3PointToReach)
	{
		base.ReachPoint(v3PointToReach, true);
	}

	public override void TryToReachPointAgain()
	{
		// Retries only outside water, and only while the last move is unfinished.
		if(Movement.Floating == null || !Movement.Floating.IsInWater)
		{
			if(m_fDistanceToMake > 0 && m_fDistanceMoved < m_fDistanceToMake)
			{
				ReachPoint(m_v3PointToReach);
			}
		}
	}
	
	protected override void Falling()
	{
		//Rien
	}


}
