using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Rises to the upper limit while empty and sinks to the lower limit while at least one rock-layer
/// rigidbody rests on top.
/// </summary>
public class FlyingPlatform : MovingPlatform
{
	[SerializeField] private float		m_fUpLimitOffset	= 0.0f;						// Upper's displacement of the platform
	[SerializeField] private float		m_fDownLimitOffset	= 0.0f;						// Lower's displacement of the platform
	[SerializeField] private float		m_fMoveUpSpeed		= 1.0f;						// Speed of the platform when we're getting up
	[SerializeField] private float		m_fMoveDownSpeed	= 1.0f;						// Speed of the platform when the character lands on it
	[SerializeField] private LayerMask	m_oRockLayer;										// To check if we're in contact with an object, so we must change the platform position

	private Vector3								m_vInitialPositon;								// Position of the platform at the beginning
	private bool								m_bElementOnPlatform			= false;		// To check if we need to up the platform or keep down
	private bool								m_bVisible						= false;		// Check if it's visible or not (normaly it's visible)
	private List<Rigidbody>						m_aoCollidingRigidbody			= new List<Rigidbody>();

	#region UNITY
	protected override void Start()
	{
		base.Start();
		// Set the initial position and the limits
		m_fUpLimitOffset	= m_fUpLimitOffset		+ m_oTransform.position.y;
		m_fDownLimitOffset	= m_fDownLimitOffset	+ m_oTransform.position.y;
		m_vInitialPositon	= m_oTransform.position;
	}

	protected override void Update()
	{
		base.Update();
		if(Paused == true)
		{
			return;
		}

		if(m_bElementOnPlatform == false)
		{
			if(m_oTransform.position.y < m_fUpLimitOffset)
			{
				Vector3 vNewPos = m_oTransform.position;
				vNewPos.y += m_fMoveUpSpeed * Time.deltaTime;
				// Clamp so a large frame delta cannot carry the platform past the limit.
				vNewPos.y = Mathf.Min(vNewPos.y, m_fUpLimitOffset);
				m_oTransform.position = vNewPos;
			}
		}

		if(m_bElementOnPlatform == true)
		{
			if(m_oTransform.position.y > m_fDownLimitOffset)
			{
				Vector3 vNewPos = m_oTransform.position;
				vNewPos.y -= m_fMoveDownSpeed * Time.deltaTime;
				vNewPos.y = Mathf.Max(vNewPos.y, m_fDownLimitOffset);
				m_oTransform.position = vNewPos;
			}
		}
	}

	void OnCollisionEnter(Collision collision)
	{
		// Contacts are ignored while the platform is off screen.
		if(m_bVisible == false)
		{
			return;
		}
		// Tests the bit of the other object's layer in the mask.
		if(((m_oRockLayer.value >> collision.gameObject.layer) & 1) == 1)
		{
			Rigidbody	oRigidbody	= null;
			oRigidbody = collision.gameObject.GetComponent<Rigidbody>();
			if(oRigidbody != null)
			{
				// Only bodies whose origin is above the platform's origin count as riders. The
				// Contains check keeps a body from being listed twice.
				if((collision.gameObject.transform.position.y > this.transform.position.y) && (m_aoCollidingRigidbody.Contains(oRigidbody) == false))
				{
					m_aoCollidingRigidbody.Add(oRigidbody);
					// Parenting makes the rider follow the platform's movement.
					collision.gameObject.transform.parent	= base.transform;
					m_bElementOnPlatform					= true;
				}
			}
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if(m_bVisible == false)
		{
			return;
		}
		if(((m_oRockLayer.value >> collision.gameObject.layer) & 1) == 1)
		{
			Rigidbody	oRigidbody	= null;
			oRigidbody = collision.gameObject.GetComponent<Rigidbody>();
			if(oRigidbody != null)
			{
				if(m_aoCollidingRigidbody.Contains(oRigidbody) == true)
				{
					m_aoCollidingRigidbody.Remove(oRigidbody);
					collision.gameObject.transform.parent	= null;
					// The platform keeps sinking until the last listed rider leaves.
					m_bElementOnPlatform					= (m_aoCollidingRigidbody.Count > 0);
				}
			}
		}
	}
	#endregion

	#region OVERRIDE
	public override void  ResetComponent ()
	{
		base.ResetComponent ();
		Reset();
	}
	
	protected override void RestoreLastSpawnPointState ()
	{
		base.RestoreLastSpawnPointState ();
		Reset();
	}

	protected override void GameRestarted()
	{
		base.GameRestarted ();
		Reset();
	}

	protected override void Pause()
	{
		base.Pause ();
	}

	protected override void UnPause()
	{
		base.UnPause ();
	}
	#endregion

	#region UNITY_MONO
	void OnBecameInvisible()
	{
		m_bVisible = false;
	}

	void OnBecameVisible()
	{
		m_bVisible = true;
	}
	#endregion

	// Reset to the initial state
	private void Reset()
	{
		// Riders are unparented before the list is cleared so none stays attached after the reset.
		for(int i = 0; i < m_aoCollidingRigidbody.Count; i++)
		{
			m_aoCollidingRigidbody[i].gameObject.transform.parent = null;
		}
		m_oTransform.position					= m_vInitialPositon;
		m_aoCollidingRigidbody.Clear();
		m_bElementOnPlatform					= false;
	}
}
