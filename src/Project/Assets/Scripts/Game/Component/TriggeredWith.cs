/*
 * Raises OnTriggeredWith when a collider on a layer in m_lmTriggeredWithLayer enters this trigger,
 * optionally skipping objects that carry DontKill, and passes a velocity, a position and the
 * layer.
 */
using UnityEngine;

public class TriggeredWith : MonoBehaviour {

	public delegate void TriggeredWithEvent(Vector3 vPropSpeed, Vector3 vPropPosition, int iLayer);

	public event TriggeredWithEvent OnTriggeredWith;

	[SerializeField]
	private LayerMask m_lmTriggeredWithLayer;
	[SerializeField]
	private Rigidbody m_oThisRigidbody;
	[SerializeField]
	private bool m_bCheckDontKill = true;
	[SerializeField]
	private bool m_bOtherRigidbody = true;

	protected void OnTriggerEnter(Collider other)
	{
		// Bit test on the layer: layer 8 gives 1 << 8 = 256, which must be set in the mask.
		if ((m_lmTriggeredWithLayer.value & (1 << other.gameObject.layer)) == (1 << other.gameObject.layer))
		{
			if (!m_bCheckDontKill || other.gameObject.GetComponent<DontKill>() == null)
			{
				if (OnTriggeredWith != null)
				{
					Rigidbody oRigToUse = m_oThisRigidbody;
					if (m_bOtherRigidbody)
						oRigToUse = other.attachedRigidbody;
					// When the other object's Rigidbody is used but is missing, zero speed and the
					// collider's transform position are sent instead.
					if (m_bOtherRigidbody && oRigToUse == null)
						OnTriggeredWith(Vector3.zero, other.transform.position, other.gameObject.layer);
					else
						OnTriggeredWith(oRigToUse.velocity, oRigToUse.position, other.gameObject.layer);
				}
			}
		}
	}
}
