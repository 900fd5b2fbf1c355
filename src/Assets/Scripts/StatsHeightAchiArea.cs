/*
 * Adds a tramp-layer trigger to its own object in Awake. While enabled, each tramp entry asks the
 * linked Statistics to grant the fall-from-height achievement.
 */
using UnityEngine;

public class StatsHeightAchiArea : MonoBehaviour
{
	#region Variables

	[SerializeField] Statistics m_oStats		= null;
    [SerializeField] LayerMask  m_lmTrampLayer	= default(LayerMask);

    TriggeredByLayerNoStay m_oTriggeredByTramp 	= null;
    #endregion

    #region Behaviour
    protected void Awake()
    {
		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByLayerNoStay>();
		m_oTriggeredByTramp.SetLayer(m_lmTrampLayer);
	}

	protected void OnEnable()
	{
		m_oTriggeredByTramp.OnTriggerLayerEnter += TriggerTrampEnter;
	}

	protected void OnDisable()
	{
		m_oTriggeredByTramp.OnTriggerLayerEnter -= TriggerTrampEnter;
	}
    #endregion

    #region Events
	private void TriggerTrampEnter(GameObject oTramp)
	{
		m_oStats.CheckFallFromHeightAchievement();
	}
	#endregion
}
