/*
 * Raises enter and exit events when collisions on this object begin or end against any collider in
 * a serialized list. Each phase has an event with no arguments and an event that receives the
 * Collision, and both fire in that order.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A Collider on this object is required for Unity to send the collision messages handled below.
/// </summary>
[RequireComponent(typeof(Collider))]
public class CollidedWithColliders : MonoBehaviour
{
	public delegate void CollidedWithCollidersEvent();
	
	public delegate void CollidedWithCollidersWithCollisionEvent(Collision collision);
	
	public event CollidedWithCollidersEvent OnCollidedWithCollidersEnter;
	
	public event CollidedWithCollidersEvent OnCollidedWithCollidersExit;
	
	public event CollidedWithCollidersWithCollisionEvent OnCollidedWithCollidersWithCollisionEnter;
	
	public event CollidedWithCollidersWithCollisionEvent OnCollidedWithCollidersWithCollisionExit;
	
	/// <summary>
	/// The other objects' colliders to react to, matched by reference against Collision.collider.
	/// </summary>
	[SerializeField]
	private List<Collider> m_aoCollider;

	private void OnCollisionEnter(Collision collision)
	{
		// Collision.collider is the collider that was hit, so contacts with colliders outside the
		// list are ignored.
		if (m_aoCollider.Contains(collision.collider))
		{
			if (OnCollidedWithCollidersEnter != null)
			{
				OnCollidedWithCollidersEnter();
			}

			if (OnCollidedWithCollidersWithCollisionEnter != null)
			{
				OnCollidedWithCollidersWithCollisionEnter(collision);
			}
		}
	}

	private void OnCollisionExit(Collision collision)
	{
		// Uses the same list check as enter, so a collider removed from the list while still
		// touching never reports its exit.
		if (m_aoCollider.Contains(collision.collider))
		{
			if (OnCollidedWithCollidersExit != null)
			{
				OnCollidedWithCollidersExit();
			}
			
			if (OnCollidedWithCollidersWithCollisionExit != null)
			{
				OnCollidedWithCollidersWithCollisionExit(collision);
			}
		}
	}
}
