/*
 * Hit detection for the shadow enemy that fires only while activated; the owner activates it when
 * a chase starts and deactivates it when the chase ends. A hit means the distance from the
 * collision center to the player's HeapPosition is within m_fHitDistance.
 */
using UnityEngine;

public class EnemyShadowHit : BaseHit
{
	[SerializeField]private PRIRALIX.FSMTrampController m_oTrampController;

	private bool m_bActive = false;

	public bool IsActive
	{
		get
		{
			return m_bActive;
		}
	}

	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// ResetHit clears m_bActive, so the flag must be set after it.
	/// </summary>
	public void ActivateHit()
	{
		ResetHit();

		m_bActive = true;
	}

	public void DeactivateHit()
	{
		ResetHit();

		m_bActive = false;
	}

	public override void Hit()
	{
		if(m_bActive)
		{
			base.Hit();
		}
	}

	protected override void DrawDebugRay(Color oColor)
	{
		Debug.DrawRay(Movement.Collision.CollisionCenter.transform.position, 
		              (m_oTrampController.HeapPosition-Movement.Collision.CollisionCenter.transform.position).normalized*Vector3.Distance(m_oTrampController.TrampCenter, Movement.Collision.CollisionCenter.transform.position), oColor);
	}

	protected override bool CheckHit()
	{
		return Vector3.Distance(Movement.Collision.CollisionCenter.transform.position, m_oTrampController.HeapPosition) <= m_fHitDistance;
	}

	public override void ResetHit()
	{
		base.ResetHit();

		m_bActive = false;
	}

}
