/*
 * While the Tramp is inside this object's trigger, blocks either jumping or ladder use on
 * TrampController, chosen by the serialized type, and allows it again on exit. Enter and exit come
 * from a TriggeredByTramp component that Awake adds to the same object.
 */
using UnityEngine;

public class InhibitTramp : BaseComponent
{
	private enum eInhibitType
	{
		INVALID = -1,
		
		JUMP = 0,
		LADDER,
		
		COUNT
	};
	
	[SerializeField]
	private InhibitTramp.eInhibitType m_eInhibitType;

	private TriggeredByTramp m_oTriggeredByTramp;

	protected override void Awake()
	{
		base.Awake();

		// Added in Awake, which runs before OnEnable, so the subscriptions there find it.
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
		// Values other than JUMP and LADDER, such as INVALID or COUNT, change nothing.
		switch (m_eInhibitType)
		{
		case InhibitTramp.eInhibitType.JUMP:
			TrampController.AllowJump = false;
			break;

		case InhibitTramp.eInhibitType.LADDER:
			TrampController.AllowLadderUse = false;
			break;
		}
	}

	private void TrampExit()
	{
		// Exit always sets the flag back to true, so with two overlapping zones of the same type,
		// leaving either one allows the action again.
		switch (m_eInhibitType)
		{
		case InhibitTramp.eInhibitType.JUMP:
			TrampController.AllowJump = true;
			break;

		case InhibitTramp.eInhibitType.LADDER:
			TrampController.AllowLadderUse = true;
			break;
		}
	}
}
