/*
 * Makes this object ride moving platforms by parenting its transform to any collided object that
 * has a MovingPlatform component, and puts the original parent back when contact ends. It tracks
 * one current platform and at most one waiting one, so touching a second platform while already
 * parented queues it until the first contact ends. Nothing is reparented once the optional
 * spawn-point link reports it has fired.
 */
using UnityEngine;

public class ParentingToPlatform : BaseComponent
{
	[SerializeField] private BasedOnSpawnPoint	m_oBasedOnSpawnPoint;

	private MovingPlatform						m_oMovingPlatform;
	private Transform							m_tInitialParent;
	private Transform							m_tWaitingParent;
	private bool								m_bAlreadyParented;

	[SerializeField] private bool				m_bDebug = false;

	protected override void Start()
	{
		base.Start();
		m_tInitialParent = transform.parent;
		m_bAlreadyParented = false;
	}
	
	void OnCollisionEnter(Collision collision)
	{
		if (m_oBasedOnSpawnPoint == null || m_oBasedOnSpawnPoint.IsSpawnPointFired == false)
		{
			m_oMovingPlatform = collision.gameObject.GetComponent<MovingPlatform>();
			if (m_oMovingPlatform != null)
			{
				if (m_bAlreadyParented == false)
				{
					gameObject.transform.parent = collision.gameObject.transform;
					m_bAlreadyParented = true;
				}
				else
				{
					m_tWaitingParent = collision.gameObject.transform;
				}
			}
		}
	}

	void OnCollisionExit(Collision collision)
	{
		if (m_oBasedOnSpawnPoint == null || m_oBasedOnSpawnPoint.IsSpawnPointFired == false)
		{
			// Only leaving the current parent changes the parent; leaving the queued platform just
			// forgets it.
			if (m_bAlreadyParented == true && collision.gameObject.transform == transform.parent)
			{
				if (m_tWaitingParent == null)
				{
					transform.parent = m_tInitialParent;
					m_bAlreadyParented = false;
				}
				else
				{
					transform.parent = m_tWaitingParent;
					m_tWaitingParent = null;
				}
			}
			else if (collision.gameObject.transform == m_tWaitingParent)
			{
				m_tWaitingParent = null;
			}
		}
	}

    #region OVERRIDE
    public override void  ResetComponent ()
	{
		base.ResetComponent ();

        if (m_oBasedOnSpawnPoint == null || m_oBasedOnSpawnPoint.IsSpawnPointFired == false)
        {
		    transform.parent = m_tInitialParent;
		    m_bAlreadyParented = false;
        }
	}	
	#endregion
}
