/*
 * Lets sunlight kill the shadow enemy, but only while the enemy's renderer is seen by a camera.
 * Visibility callbacks from a component added on that renderer toggle m_bActive.
 */
using UnityEngine;

public class EnemyShadowHitTrigger : SunReactiveElement
{
	[SerializeField]private EnemyShadow m_oEnemyShadow;
	[SerializeField]private Renderer m_oEnemyShadowRenderer;

	private bool m_bActive = false;

	private TriggeredOnBecameVisible m_oTrigger;

	protected override void Awake()
	{
		base.Awake();

		m_oTrigger = m_oEnemyShadowRenderer.gameObject.AddComponent<TriggeredOnBecameVisible>();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		m_oTrigger.OnVisible += OnVisible;
		m_oTrigger.OnInvisible += OnInvisible;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();

		m_oTrigger.OnVisible -= OnVisible;
		m_oTrigger.OnInvisible -= OnInvisible;
	}

	private void OnVisible()
	{
		m_bActive = true;
	}

	private void OnInvisible()
	{
		m_bActive = false;
	}

	public override void HitBySun(Vector3 vHitPoint)
	{
		if(!m_bActive)
		{
			return;
		}

		base.HitBySun(vHitPoint);

		// Avoids calling Die again on repeated sun hits.
		if(!m_oEnemyShadow.IsDead)
		{
			m_oEnemyShadow.Die();
		}
	}

	public override bool CanManipulateCollider()
	{
		return false;
	}
}
