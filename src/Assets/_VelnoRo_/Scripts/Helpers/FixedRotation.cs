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
		if(m_bFixedXRot && m_bFixedYRot && m_bFixedZRot)
		{
			transform.rotation = m_oInitRot;
		}
		else
		{
			Quaternion qNewRot = transform.rotation;

			if(m_bFixedXRot)
			{
				qNewRot.x = m_oInitRot.x;
			}

			if(m_bFixedYRot)
			{
				qNewRot.y = m_oInitRot.y;
			}

			if(m_bFixedZRot)
			{
				qNewRot.z = m_oInitRot.z;
			}

			transform.rotation = qNewRot;
		}
	}
}
