/*
 * Each frame, turns on when a ray cast from here opposite the light's forward direction hits
 * nothing, and off when something blocks it.
 */
using UnityEngine;

public class LightSwitch : Switch {

	[SerializeField] private Light m_lLight;
	
	protected override void Update()
	{
		base.Update();

		if(!m_bOn && !Physics.Raycast(gameObject.transform.position, -m_lLight.transform.forward, float.PositiveInfinity))
		{
			SwitchOn();
		}
		else if(m_bOn && Physics.Raycast(gameObject.transform.position, -m_lLight.transform.forward, float.PositiveInfinity))
		{
			SwitchOff();
		}
	}
}
