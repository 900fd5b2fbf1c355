/*
 * Restores this object's Awake rotation every frame, and also whenever the linked BaseRotation
 * raises OnRotated while this component is enabled.
 */
using UnityEngine;

public class FixedRotationConsideringBaseRotation : MonoBehaviour 
{
	[SerializeField]
	BaseRotation m_oRot;

	Quaternion m_oInitRot;

	private void Awake()
	{
		m_oInitRot = transform.rotation;
	}

	void OnEnable()
	{
		m_oRot.OnRotated += new BaseRotation.RotationEvent(Update);
	}

	void OnDisable()
	{
		// Removing a newly built delegate works because delegates compare equal by target and
		// method.
		m_oRot.OnRotated -= new BaseRotation.RotationEvent(Update);
	}

	void Update()
	{
		transform.rotation = m_oInitRot;
	}
}
