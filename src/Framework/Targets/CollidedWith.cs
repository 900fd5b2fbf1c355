/*
 * Filters collisions on this object by a layer mask, ignores objects that carry a DontKill
 * component, and passes the other object's Rigidbody and layer to subscribers. A second event also
 * receives the average of all contact points of the collision.
 */
using UnityEngine;

public class CollidedWith : MonoBehaviour
{
	public delegate void CollidedWithEvent(Rigidbody oRB, int iLayer);

	public delegate void CollidedWithCollisionEvent(Rigidbody oRB, int iLayer, Vector3 v3ContactPoint);

	public event CollidedWithEvent OnCollidedWith;

	public event CollidedWithCollisionEvent OnCollidedWithCollision;
	
	[SerializeField]
	private LayerMask m_lmCollidedWithLayer;

	private void OnCollisionEnter(Collision collision)
	{
		// Passes only when the bit for the other object's layer is set in the mask; for example,
		// layer 8 needs bit value 256 in the mask.
		if ((m_lmCollidedWithLayer.value & (1 << collision.gameObject.layer)) == (1 << collision.gameObject.layer))
		{
			if (collision.gameObject.GetComponent<DontKill>()==null)
			{
				if (OnCollidedWith != null || OnCollidedWithCollision != null)
				{
					// Looked up only when at least one listener exists, and it is null when the
					// other object has no Rigidbody.
					Rigidbody nRB = collision.gameObject.GetComponent<Rigidbody>();
					
					if (OnCollidedWith != null)
					{
						OnCollidedWith(nRB, collision.gameObject.layer);
					}

					if (OnCollidedWithCollision != null)
					{
						Vector3 v3ContactPoint = Vector3.zero;

						for(int i = 0; i < collision.contacts.Length; i ++)
						{
							v3ContactPoint += collision.contacts[i].point;
						}

						// Average of the contact points; two contacts at (0,0,0) and (2,0,0) give
						// (1,0,0).
						OnCollidedWithCollision(nRB, collision.gameObject.layer, v3ContactPoint / collision.contacts.Length);
					}
				}
			}
		}
	}
}
