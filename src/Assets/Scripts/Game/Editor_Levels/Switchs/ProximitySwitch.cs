/*
 * Turns on when the proximity object is within m_fProximityDistance of the target position and off
 * once it moves farther away.
 */
using UnityEngine;

public class ProximitySwitch : Switch {

	[SerializeField] private GameObject m_oProximityObject;
	[SerializeField] private GameObject m_oSwitchOnPosition;
	[SerializeField] private float m_fProximityDistance = 0.05f;
	
	protected override void Update()
	{
		base.Update();

		// The on test includes the boundary (<=) and the off test excludes it (>), so exactly one
		// can hold for any distance.
		if(!m_bOn && Vector3.Distance(m_oProximityObject.transform.position, m_oSwitchOnPosition.transform.position) <= m_fProximityDistance)
		{
			SwitchOn();
		}
		else if(m_bOn && Vector3.Distance(m_oProximityObject.transform.position, m_oSwitchOnPosition.transform.position) > m_fProximityDistance)
		{
			SwitchOff();
		}
	}	
}
