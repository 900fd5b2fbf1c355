/*
 * On the first tramp entry, sets the scene fog start and end distances to fixed values. After an
 * optional delay, it then releases the rigidbody and applies a one-off local-space force with the
 * configured drag. m_bMoved blocks repeats until a spawn point restore clears it.
 */
using UnityEngine;

public class SkateImpulse : BaseComponent 
{
	#region CONSTANTS
	private const float mk_fFarFogBegin = 4000.0f;
	private const float mk_fFarFogEnd = 4000.1f;
	#endregion

	#region DECLARATIONS
	[SerializeField]
	private Rigidbody m_oRigidBody;

	[SerializeField]
	private Vector3 m_vForceImpulse;

	[SerializeField]
	private float m_fDelay;

	[SerializeField]
	private float m_fDrag;

	private TriggeredByTramp m_oTrigger;
	private Timer m_oTimer;

	private bool m_bMoved;
	#endregion

	#region AWAKE
	protected override void Awake ()
	{
		base.Awake();

		// Trigger and timer are added here, so OnEnable can subscribe without checks.
		m_oTrigger = gameObject.AddComponent<TriggeredByTramp>();
		m_oTimer = gameObject.AddComponent<Timer>();
	}
	#endregion
	
	#region SUBS
	protected override void OnEnable ()
	{
		base.OnEnable();

		m_oTrigger.OnTriggerTrampEnter += TrampEnter;
	}

	protected override void OnDisable ()
	{
		base.OnDisable();

		m_oTrigger.OnTriggerTrampEnter -= TrampEnter;
	}
	#endregion

	#region TRRIGER
	private void TrampEnter()
	{
		if(!m_bMoved)
		{
			m_bMoved = true;
			RenderSettings.fogStartDistance = mk_fFarFogBegin;
			RenderSettings.fogEndDistance = mk_fFarFogEnd;
			// A delay of zero or less applies the force at once.
			if(m_fDelay > 0)
			{
				m_oTimer.Start(m_fDelay, ApplyForce);
			}
			else
			{
				ApplyForce();
			}
		}
	}
    #endregion

    #region RESTORE
    protected override void RestoreLastSpawnPointState()
    {
        m_bMoved = false;
    }

    protected override void GodModeStarted()
    {
        //NOTE: if god mode started when the skate is moving force this variable is disable respect the custom setting on the skate object;
        m_oRigidBody.drag = 0;
    }
    #endregion
    
    #region FORCE
    private void ApplyForce()
	{
		// The body must be non-kinematic before AddRelativeForce, since forces do not move
		// kinematic bodies.
		m_oRigidBody.isKinematic = false;
		m_oRigidBody.drag = m_fDrag;
		m_oRigidBody.AddRelativeForce(m_vForceImpulse);
	}
	#endregion
}
