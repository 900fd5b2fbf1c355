/*
 * Holds this object's world rotation, captured in Awake, on the selected axes at every physics
 * step.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour 
{
	private Quaternion m_oInitRot;

	[SerializeField]
	private bool m_bFixedXRot = true;
	[SerializeField]
	private bool m_bFixedYRot = true;
	[SerializeField]
	private bool m_bFixedZRot = true;

	private void Awake()
	{
		m_oInitRot = transform.rotation;
	}

	private void FixedUpdate()
	{
		// With all three axes locked, the stored quaternion is restored directly, with no round
		// trip through Euler angles.
		if(m_bFixedXRot && m_bFixedYRot && m_bFixedZRot)
		{
			transform.rotation = m_oInitRot;
		}
		else
		{
			// Otherwise each locked axis takes its initial Euler angle, while free axes keep the
			// current one.
			Vector3 v3NewRot = transform.rotation.eulerAngles;

			if(m_bFixedXRot)
			{
				v3NewRot.x = m_oInitRot.eulerAngles.x;
			}

			if(m_bFixedYRot)
			{
				v3NewRot.y = m_oInitRot.eulerAngles.y;
			}

			if(m_bFixedZRot)
			{
				v3NewRot.z = m_oInitRot.eulerAngles.z;
			}

			transform.rotation = Quaternion.Euler(v3NewRot);
		}
	}
}
