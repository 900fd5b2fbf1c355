/*
 * Detects ledges the character can hang from and snaps it onto them. CheckGrab runs while airborne
 * and not grabbing. It asks the scene's GrabbableManager for a GFTerrain overlapping the
 * grab-check collider, and raises OnGrabDetected for a grabbable type approached from an allowed
 * side. Grab then sets the grabbed state, raises OnStartGrab, moves the character to
 * GetSnapPosForGrab's position and zeroes vertical speed. StopGrabbing ends it, and is hooked to
 * finished climbing, jump start and rotations not ending LEFT or RIGHT.
 */
using UnityEngine;

public class BaseGrab : BaseMovementComponent
{
	public delegate void GrabDetectedEvent(GFTerrain.eTerrainType eGrabType);
    [SerializeField]
    protected GameObject m_oGrabCheckObject;

	public delegate void GrabEvent();
	public event GrabEvent OnStartGrab;
	public event GrabDetectedEvent OnGrabDetected;

	[SerializeField]
	protected bool m_bDebug;

	/// <summary>
	/// Last detected terrain. CheckGrab ignores it, so the same ledge is not re-detected until
	/// StopGrabbing clears it.
	/// </summary>
	protected GFTerrain m_oCurrentGrabbedTerrain;

	protected GrabbableManager m_oGrabbableManager;

	protected bool m_bGrabbed;

	protected override void Awake()
	{
		base.Awake ();
		
		if(Movement.Collision == null)
		{
			Debug.LogError (this.gameObject.name + " - You can't use Grab without Collision!");
		}

		// Found once by scene search. CheckGrab and GetSnapPosForGrab both need one present.
		m_oGrabbableManager = GameObject.FindObjectOfType<GrabbableManager>();
	}

	protected virtual void OnEnable()
	{
		if(Movement.Climbing != null)
		{
			Movement.Climbing.OnFinishClimbing += StopGrabbing;
		}

		if(Movement.Jump != null)
		{
			Movement.Jump.OnStartJumping += StopGrabbing;
		}

		if(Movement.Rotation != null)
		{
			Movement.Rotation.OnRotationFinished += CheckRotationForStopGrabbing;
		}
	}

	/// <summary>
	/// Mirrors OnEnable's subscriptions so no handlers remain after disabling.
	/// </summary>
	protected virtual void OnDisable()
	{
		if(Movement.Climbing != null)
		{
			Movement.Climbing.OnFinishClimbing -= StopGrabbing;
		}

		if(Movement.Jump != null)
		{
			Movement.Jump.OnStartJumping -= StopGrabbing;
		}

		if(Movement.Rotation != null)
		{
			Movement.Rotation.OnRotationFinished -= CheckRotationForStopGrabbing;
		}
	}

	public void StopGrabbing()
	{
		m_bGrabbed = false;
		m_oCurrentGrabbedTerrain = null;
	}

	public void ResetGrabbing()
	{
		StopGrabbing();
	}

	private void CheckRotationForStopGrabbing()
	{
		if(Movement.Rotation.NextState != BaseRotation.eRotationState.LEFT && Movement.Rotation.NextState != BaseRotation.eRotationState.RIGHT)
		{
			StopGrabbing();
		}
	}

	protected virtual bool IsValidGrabType(GFTerrain.eTerrainType eGrabType)
	{
		return (
			eGrabType == GFTerrain.eTerrainType.GRABBABLE_ANGLE ||
			eGrabType == GFTerrain.eTerrainType.GRABBABLE_PART ||
			eGrabType == GFTerrain.eTerrainType.GRABBABLE_POOL
			);
	}

	/// <summary>
	/// Detection only records the terrain and raises the event. m_bGrabbed stays false until
	/// something calls Grab.
	/// </summary>
	public void CheckGrab()
	{
		if(!m_bGrabbed && !Movement.Gravity.IsGrounded)
		{
			GFTerrain oTerrain = m_oGrabbableManager.GetCollidingGrabbable(GrabObjBounds, false);

			if(oTerrain != null && oTerrain != m_oCurrentGrabbedTerrain && IsValidGrabType(oTerrain.m_eType))
			{
				// Example: character at x 2, terrain at x 5, with GrabLeft set and moving right,
				// qualifies. Approaching from the other side needs GrabRight and moving left.
				if( (Movement.CurrentPosition.x < oTerrain.transform.position.x && oTerrain.GrabLeft && Movement.Move.GoingRight) ||
				    (Movement.CurrentPosition.x > oTerrain.transform.position.x && oTerrain.GrabRight && !Movement.Move.GoingRight) )
				{
					m_oCurrentGrabbedTerrain = oTerrain;
					if(OnGrabDetected != null)
					{
						OnGrabDetected(oTerrain.m_eType);
					}
				}
			}
		}
	}



	/// <summary>
	/// The event fires before snapping, so handlers see the pre-snap position.
	/// </summary>
	public virtual void Grab()
	{
		m_bGrabbed = true;
		if(OnStartGrab != null)
		{
			OnStartGrab();
		}

		Movement.CurrentPosition = GetSnapPosForGrab();
		Movement.ForcePositionUpdate();

		Vector3 vSpeed = Movement.Speed;
		vSpeed.y = 0f;
		Movement.Speed = vSpeed;
	}

	public Vector3 GetSnapPosForGrab()
	{
		Vector3 vSnapPos = Movement.CurrentPosition;

		// Falls back to an overlap query, then to the nearest grabbable, when no terrain was
		// detected first.
		if(m_oCurrentGrabbedTerrain == null)
		{
			Debug.LogWarning("GetSnapPosForGrab with null m_oCurrentGrabbedTerrain");
			m_oCurrentGrabbedTerrain = m_oGrabbableManager.GetCollidingGrabbable(GrabObjBounds, false);
			if(m_oCurrentGrabbedTerrain == null)
			{
				Debug.LogWarning("GetSnapPosForGrab null again get the nearest");
				m_oCurrentGrabbedTerrain = m_oGrabbableManager.GetNearestGrabbable(GrabObjPos);
			}
		}

		Collider oCurrentGrabbedTerrainCollider = m_oCurrentGrabbedTerrain.GetComponent<Collider>();
		
		// The terrain y terms cancel, leaving terrain half-height minus grab-check half-height.
		// Example: terrain y 10, half-height 1, check half-height 0.2 and check local y 1.5 give
		// snap y 10 + 0.8 - 1.5 = 9.3.
		float fDistanceFromGround = m_oCurrentGrabbedTerrain.transform.position.y + oCurrentGrabbedTerrainCollider.bounds.extents.y 
			- (m_oCurrentGrabbedTerrain.transform.position.y + m_oGrabCheckObject.GetComponent<Collider>().bounds.extents.y);
		vSnapPos.y = m_oCurrentGrabbedTerrain.transform.position.y + fDistanceFromGround - m_oGrabCheckObject.transform.localPosition.y;
		
		// Check Coll -> grabbable dist * coll extents.(half de width en l'occurence)
		vSnapPos.x = Movement.Move.GoingRight ? 
			m_oCurrentGrabbedTerrain.transform.position.x - m_oGrabCheckObject.transform.localPosition.z - oCurrentGrabbedTerrainCollider.bounds.extents.x - m_oGrabCheckObject.GetComponent<Collider>().bounds.extents.z :
			m_oCurrentGrabbedTerrain.transform.position.x + m_oGrabCheckObject.transform.localPosition.z + oCurrentGrabbedTerrainCollider.bounds.extents.x + m_oGrabCheckObject.GetComponent<Collider>().bounds.extents.z;

		// x places the character beside the terrain on its approach side. Moving right, it sits
		// left of the terrain's center by the terrain's x half-width plus the grab object's local
		// z offset and z half-extent. Moving left mirrors this.
		return vSnapPos;
	}

	//PROPERTIES

	public bool IsGrabbed
    { 
        get { return m_bGrabbed; }
    }
    public Vector3 GrabObjLocalPos
    { 
        get { return m_oGrabCheckObject.transform.localPosition; }
    }
    public Vector3 GrabObjPos
    { 
        get { return m_oGrabCheckObject.transform.position; }
    }
    public Bounds GrabObjBounds
    {
        get{ return m_oGrabCheckObject.GetComponent<Collider>().bounds; }
    }
    public GFTerrain GrabbedTerrain
    {
    	get{ return m_oCurrentGrabbedTerrain; }
    }
}
