/*
 * Reports whether the player's position lies inside this object's collider bounds; the enemy uses
 * this to limit its chase.
 */
using UnityEngine;

[RequireComponent(typeof(Collider))]
public class EnemyShadowLimitArea : MonoBehaviour
{
	[SerializeField]private Transform m_oTramp;



	private Collider m_oCollider;

	private void Awake()
	{
		m_oCollider = gameObject.GetComponent<Collider>();
	}

	public bool IsTrampInArea
	{
		get
		{
			// bounds is the world-space axis-aligned box, so a rotated collider tests a larger
			// area.
			if(m_oCollider.bounds.Contains(m_oTramp.position))
			{
				return true;
			}

			return false;
		}
	}
}
