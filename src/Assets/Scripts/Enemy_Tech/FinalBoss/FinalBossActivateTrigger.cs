/*
 * Starts the boss's first-attack countdown when an object on the configured layer mask enters or
 * stays inside this trigger.
 */
using UnityEngine;

public class FinalBossActivateTrigger : MonoBehaviour
{
	[SerializeField]
	private LayerMask m_lmIgnoreBoulder;

	[SerializeField]
	private FinalBoss m_oFinalBoss;

	private TriggeredByLayer m_oTriggeredByLayer;

	private void Awake()
	{
		m_oTriggeredByLayer = gameObject.AddComponent<TriggeredByLayer>();

		m_oTriggeredByLayer.SetLayer(m_lmIgnoreBoulder);
	}

	private void OnEnable()
	{
		m_oTriggeredByLayer.OnTriggerLayerEnter += TriggeredTramp;
		m_oTriggeredByLayer.OnTriggerLayerUpdate += TriggeredTramp;
	}
	
	private void OnDisable()
	{
		m_oTriggeredByLayer.OnTriggerLayerEnter -= TriggeredTramp;
		m_oTriggeredByLayer.OnTriggerLayerUpdate -= TriggeredTramp;
	}

	private void TriggeredTramp(GameObject oTramp)
	{
		// Gated on IsFirstAttack, which stays true until WaitAndThenPrepareForAttack finishes
		// waiting for the rocks correction.
		if (m_oFinalBoss.IsFirstAttack) StartCoroutine(m_oFinalBoss.WaitAndThenPrepareForAttack());
	}
}
