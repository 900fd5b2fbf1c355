/*
 * Plays the boss start cinematic the first time an object on the layer mask enters or stays inside
 * this trigger.
 */
using UnityEngine;

public class FinalBossStartTrigger : MonoBehaviour
{
	[SerializeField]
	private LayerMask m_lmIgnoreBoulder;

	[SerializeField]
	private Cinematic m_oFinalBossStartCinematic;

	private TriggeredByLayer m_oTriggeredByLayer;

	/// <summary>
	/// Once set, nothing here clears it; FinalBoss reads it in Boot_Enter and Reset to decide
	/// whether to reactivate right away and how to restore the rocks.
	/// </summary>
	private bool m_bStartCinematicPlayed;
	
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
		// Staying inside the trigger fires on every update, so this flag keeps the cinematic from
		// restarting.
		if (!m_bStartCinematicPlayed)
		{
			m_bStartCinematicPlayed = true;
		
			m_oFinalBossStartCinematic.StartCinematic();
		}
	}

	public bool IsStartCinematicPlayed
	{
		get { return m_bStartCinematicPlayed; }
	}
}
