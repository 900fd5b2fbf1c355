/*
 * Sets the Tramp's slope to a serialized value while it is inside this object's trigger, and
 * resets it to the default on exit, using a TriggeredByTramp component that Awake adds.
 */
using UnityEngine;

public class TuneTrampSlope : BaseComponent
{
	[SerializeField]
	private float m_fNewSlope;

	private TriggeredByTramp m_oTriggeredByTramp;

	protected override void Awake()
	{
		base.Awake();

		m_oTriggeredByTramp = gameObject.AddComponent<TriggeredByTramp>();
	}
	
	protected override void OnEnable()
	{
		m_oTriggeredByTramp.OnTriggerTrampEnter += new TriggeredByTramp.TriggerEvent(TrampEnter);
		m_oTriggeredByTramp.OnTriggerTrampExit += new TriggeredByTramp.TriggerEvent(TrampExit);
	}
	
	protected override void OnDisable()
	{
		m_oTriggeredByTramp.OnTriggerTrampEnter -= new TriggeredByTramp.TriggerEvent(TrampEnter);
		m_oTriggeredByTramp.OnTriggerTrampExit -= new TriggeredByTramp.TriggerEvent(TrampExit);
	}
	
	private void TrampEnter()
	{
		TrampController.SetSlope(m_fNewSlope);
	}
	
	private void TrampExit()
	{
		// Resets the slope to the default rather than restoring the value in place before entry,
		// so leaving an inner zone nested in another slope zone drops that zone's value too.
		TrampController.ResetSlope();
	}
}
