using UnityEngine;

/// <summary>
/// This class manages speed and position when the character is affect by gravity, moving platform or ground parenting.
/// It holds check for grounded detection and events for GUI.
/// </summary>
public class BaseGravity : BaseMovementComponent
{
	public delegate void GravityEvent();
	public event GravityEvent OnStartGrounded;
	public event GravityEvent OnFinishGrounded;

	protected const float  			m_kfRayDistance = 100f;
	private const float				m_kfOffsetSlidingDistance = 0.25f;
	private float					m_fMinSlidingDistance;
	
	[SerializeField]
	protected float m_fThresholdCorrectPosition = 0.1f; // The distance at which we apply correction to ground
	[SerializeField]
	protected float m_fGravity;         // Self defined gravity in case we don't use physics
	[SerializeField]
	protected int m_iNumOfCheckOnGround = 3; // Number of point of contact with the ground to better detect the moving platform
	[SerializeField]
	protected float m_fOffsetFeetCheck = 0.18f; // Offset when checking ground
	[SerializeField]
	protected float m_fMaxAngleForCollision = 45f;
	[SerializeField]
	private bool m_bDebug;

	private int							m_iMaxAngleDouble;

	protected float						m_fColliderCenterDistanceFromGround; // Distance du centre du collider par rapport au sol
	protected float						m_fColliderCenterDistanceFromBetweenFeet;
	private float						m_fClosestHitDistance; // Distance au sol la plus courte
	private bool						m_bSliding;
	private Transform					m_trParent;

	protected RaycastHit 				m_oNearestGround, m_oHit;
	protected GameObject				m_oOtherObj;
	protected Vector3                   m_v3ColliderCenter; // m_v3ColliderCenter of the collider
	protected MovingPlatform 			m_oMovingPlatform;
	private bool 						m_bGrounded;
	private Transform					m_oRootTransform;


	protected override void Awake()
	{
		base.Awake ();
		if(Movement.Collision == null)
		{
			Debug.LogError (this.gameObject.name + " - You can't use Gravity without Collision!");
		}

		// This is the original parent, restored whenever the character leaves a platform.
		m_trParent = Movement.RootObj.transform.parent;
		// 45 degrees gives 90, the value passed to IsAngleWithinThreshold. Fractions are truncated
		// by the int cast.
		m_iMaxAngleDouble = (int)(m_fMaxAngleForCollision * 2f);
	}

	protected virtual void Start()
	{
		m_fColliderCenterDistanceFromGround = Movement.Collision.DistanceFromGround;
		m_fColliderCenterDistanceFromBetweenFeet = Movement.Collision.CollisionCenter.transform.position.y - Movement.AveragePosBetweenFeet.y;
		// This is the resting distance plus 0.25, so a resting distance of 1.0 gives 1.25.
		m_fMinSlidingDistance = m_fColliderCenterDistanceFromGround + m_kfOffsetSlidingDistance;
		m_oRootTransform = Movement.RootObj.transform;
	}

	protected virtual void OnEnable()
	{
		if(Movement.Jump != null)
		{
			Movement.Jump.OnStartJumping += JumpStarted;
		}
	}

	protected virtual void OnDisable()
	{
		if(Movement.Jump != null)
		{
			Movement.Jump.OnStartJumping -= JumpStarted;
		}
	}


	/// <summary>
	/// Dropping the platform parent keeps the jump from being carried by it. NotGrounded also
	/// restores gravity acceleration.
	/// </summary>
	private void JumpStarted()
	{
		m_oMovingPlatform = null;
		m_oRootTransform.parent = m_trParent;
		NotGrounded();
	}

	/// <summary>
	/// Apply gravity and reset isGrounded status
	/// </summary>
	public virtual void Gravitate(float fDeltaTime)
	{
		// Gravitate is called from outside, so a disabled component has to skip it here.
		if(!enabled) return;
		
		if(Movement.Climbing == null || !Movement.Climbing.IsClimbing)
		{
			if (Movement.Grab == null || !Movement.Grab.IsGrabbed)
            {
				if(!IsGrounded)
				{
					if(Movement.Floating == null || !Movement.Floating.IsFloating)
					{
						ApplyGravity(fDeltaTime);
					}
				}
				// The ground check runs even while floating, but not while climbing or grabbed.
				CheckIfGrounded();
			}
		}
	}

	protected virtual void NotGrounded()
	{
		Vector3 vAcceleration = Movement.Acceleration;
		vAcceleration.y = m_fGravity;
		Movement.Acceleration = vAcceleration;
		m_bGrounded = false;
		m_bSliding = true;
	}

	/// <summary>
	/// Apply falling speed
	/// </summary>
	private void ApplyGravity(float fDeltaTime)
	{
		if(Movement.Floating == null || !Movement.Floating.IsFloating)
		{
			Vector3 vSpeed = Movement.Speed;
			vSpeed.y += m_fGravity * fDeltaTime;
			// m_fGravity is both the per-second acceleration and the speed floor, so the clamp
			// treats it as a terminal fall speed. At -20 and 0.02 s, a fall gains -0.4 per call
			// and stops at -20.
			if(vSpeed.y < m_fGravity)
			{
				vSpeed.y = m_fGravity;
			}
			Movement.Speed = vSpeed;
		}
	}

	public Vector3 SimulateGravity(float fDeltaTime, Vector3 vSpeed)
	{
		vSpeed.y += m_fGravity * fDeltaTime;
		if(vSpeed.y < m_fGravity)
		{
			vSpeed.y = m_fGravity;
		}
		return vSpeed;
	}

    /// <summary>
	/// Will the character be grounded at the given position
	/// </summary>
	public bool WouldBeGrounded(Vector3 vPosition)
	{
		// This lifts the point to where the collider center would sit. It uses a single ray with
		// no slope filter and no threshold, so it counts as grounded only when strictly closer
		// than the resting distance.
		vPosition.y += m_fColliderCenterDistanceFromGround;
		float fGroundDistance = GetDistanceFromGround(vPosition);
		if(fGroundDistance != float.MinValue && fGroundDistance < m_fColliderCenterDistanceFromGround)
		{
			return true;
		}
		return false;
	}

	protected virtual void SetColliderCenter()
	{
		m_v3ColliderCenter = Movement.CurrentPosition;
	}

	protected virtual void SetColliderCenter(Vector3 v3Pos)
	{
		m_v3ColliderCenter = v3Pos;
	}

	protected virtual void GroundHit()
	{
		m_bSliding = false;

		// The distance is measured first because the measurement also sets m_oMovingPlatform,
		// which the parenting below reads.
		float fGroundDistance = GetDistanceFromGroundAndMovingPlatform(m_v3ColliderCenter);

		Vector3 vAcceleration = Movement.Acceleration;
		vAcceleration.y = 0;
		Movement.Acceleration = vAcceleration;
		Vector3 vSpeed = Movement.Speed;
		vSpeed.y = 0f;
		Movement.Speed = vSpeed;

		// Is the character grounded on a moving platform
		if(m_oMovingPlatform != null && m_oMovingPlatform.ParentingAllowed)
		{
			m_oRootTransform.parent = m_oMovingPlatform.transform;
			// We lose our path message so we recreate it instead.
			Movement.Move.ResetPointToReach();
		}
		else if(m_oRootTransform.parent != null)
		{
			m_oRootTransform.parent = m_trParent;
		}

		//In case we are ground stuck
		CorrectPosition(fGroundDistance);
		// The flag is set before the event so listeners see IsGrounded as true.
		m_bGrounded = true;
		if(OnStartGrounded != null)
			OnStartGrounded();
	}

	public Vector3 CorrectIfWillBeGrounded(Vector3 v3Pos)
	{
		return CorrectIfWillBeGrounded(v3Pos, false);
	}

	public Vector3 CorrectIfWillBeGrounded(Vector3 v3Pos, bool bOffset)
	{
		Vector3 v3Origin = v3Pos;
		SetColliderCenter(v3Pos);
		float fGroundDistance = GetDistanceFromGroundAndMovingPlatform(m_v3ColliderCenter);

		// The position snaps when it is below the resting distance or within the threshold above
		// it. With resting distance 1 and threshold 0.1, 0.93 moves up 0.07, 1.06 moves down 0.06,
		// and 1.2 is left alone.
		if( ( fGroundDistance < m_fColliderCenterDistanceFromGround && fGroundDistance != float.MinValue ) || // We are ground stuck
			( fGroundDistance >= m_fColliderCenterDistanceFromGround && fGroundDistance <= m_fColliderCenterDistanceFromGround + m_fThresholdCorrectPosition )) // We are grounded
		{
			v3Pos = CorrectPosition(fGroundDistance, v3Pos);
		}

		if(bOffset)
		{
			// The offset is origin minus corrected, so the 0.93 case returns y -0.07.
			return new Vector3(0f, v3Origin.y - v3Pos.y, 0f);
		}
		return v3Pos;
	}

	/// <summary>
	/// Check whether the character is grounded or not
	/// </summary>
	private void CheckIfGrounded()
	{
		SetColliderCenter();

		float fGroundDistance = GetDistanceFromGroundAndMovingPlatform(m_v3ColliderCenter);
		if(m_bGrounded)
		{
			// The character stays grounded only while not rising and inside the snap band.
			// Otherwise it falls and leaves any platform.
			if(Movement.Speed.y <= 0f &&
				( ( fGroundDistance < m_fColliderCenterDistanceFromGround && fGroundDistance != float.MinValue ) || // We are ground stuck
				  ( fGroundDistance >= m_fColliderCenterDistanceFromGround && fGroundDistance <= m_fColliderCenterDistanceFromGround + m_fThresholdCorrectPosition ))) // We are grounded
			{
				// Is the character grounded on a moving platform
				if(m_oMovingPlatform != null && m_oMovingPlatform.ParentingAllowed)
				{
					m_oRootTransform.parent = m_oMovingPlatform.transform;
				}
				else if(m_oRootTransform.parent != null)
				{
					m_oRootTransform.parent = m_trParent;
				}
				
				Vector3 vSpeed = Movement.Speed;
				vSpeed.y = 0;
				Movement.Speed = vSpeed;

				//In case we are ground stuck
				CorrectPosition(fGroundDistance);
			} 
			else // Make the character fall
			{
				NotGrounded();
				
				if(m_oRootTransform.parent != null)
				{
					m_oRootTransform.parent = m_trParent;
				}
			}
		}
		else if(Movement.Speed.y <= 0f || m_oMovingPlatform != null) // In case we are falling (speed might be increasing even we are slowed by falling speed)
		{
			if(fGroundDistance != float.MinValue && fGroundDistance < m_fColliderCenterDistanceFromGround) // We are ground stuck
			{
				GroundHit();
			}
		}

		// NotGrounded sets m_bSliding, and OnFinishGrounded fires once when the closest ground
		// lies at least 0.25 beyond the resting distance. A miss leaves float.MinValue, which
		// never passes this test.
		if(m_bSliding && m_fClosestHitDistance >= m_fMinSlidingDistance)
		{
			m_bSliding = false;
			if(OnFinishGrounded != null)
				OnFinishGrounded();
		}
	}

	/// <summary>
	/// In case we are ground stuck.
	/// </summary>
	private Vector3 CorrectPosition(float fGroundDistance, Vector3 v3Pos)
	{
		if(fGroundDistance != float.MinValue)
		{
			v3Pos.y += (m_fColliderCenterDistanceFromGround - fGroundDistance);
		}
		return v3Pos;
	}
	
	/// <summary>
	/// In case we are ground stuck.
	/// </summary>
	private void CorrectPosition(float fGroundDistance)
	{
		if(fGroundDistance != float.MinValue)
		{
			Vector3 vPos = Movement.CurrentPosition;
			vPos.y += (m_fColliderCenterDistanceFromGround - fGroundDistance);
			Movement.CurrentPosition = vPos;
		}
	}

	/// <summary>
	/// Returns the distance from the ground.
	/// float.MinValue if no ground.
	/// </summary>
	private float GetDistanceFromGroundAndMovingPlatform(Vector3 vStartingPoint)
	{
		Vector3 vOriginStartingPoint = vStartingPoint;
		m_fClosestHitDistance = float.MinValue;
		// The platform is reset on every call, including calls from CorrectIfWillBeGrounded, so a
		// what-if check also changes the recorded platform.
		m_oMovingPlatform = null;
		// Rays are spaced m_fOffsetFeetCheck apart from a start shifted by count/2 in integer
		// division. Three rays at 0.18 cast at -0.18, 0 and +0.18. An even count leans left, so
		// four rays cast from -0.36 to +0.18.
		vStartingPoint.x -= m_fOffsetFeetCheck * (m_iNumOfCheckOnGround / 2);

		for(int i = 0; i < m_iNumOfCheckOnGround; ++i)
		{
			float fHitDist = float.MinValue;
			
			// The ray will only hit platforms tagged as layer "Collision"
			if(Physics.Raycast(vStartingPoint, -Vector3.up, out m_oHit, m_kfRayDistance, Movement.Collision.CollisionLayer) && VectorUtils.IsAngleWithinThreshold(Vector3.up, m_oHit.normal, m_iMaxAngleDouble))
			{
				fHitDist = m_oHit.distance;
				m_oNearestGround = m_oHit;
			}
			
			// float.MinValue marks a miss. The first ray's result is always taken, then any closer
			// hit wins, and the platform is recorded only while not moving up.
			if(m_fClosestHitDistance == float.MinValue || ( fHitDist != float.MinValue && fHitDist < m_fClosestHitDistance ))
			{
				m_fClosestHitDistance = fHitDist;
				if(Movement.Speed.y <= 0f)
				{
					m_oOtherObj = m_oNearestGround.collider != null ? m_oNearestGround.collider.gameObject : null;
					// The character is close to the ground
					if(m_oOtherObj != null)
					{
						// Check if we are on a moving platform)
						m_oMovingPlatform = m_oOtherObj.GetComponent<MovingPlatform>();
					}
				}

			}

			vStartingPoint.x += m_fOffsetFeetCheck;
		}

		if(m_bDebug)
		{
			Debug.DrawRay(vOriginStartingPoint, -Vector3.up * m_fClosestHitDistance, Color.magenta, 0.0f, false);
		}

		return m_fClosestHitDistance;
	}
	
	
	/// <summary>
	/// Returns the distance from the ground.
	/// float.MinValue if no ground.
	/// </summary>
	private float GetDistanceFromGround(Vector3 vStartingPoint)
	{		
		if(Physics.Raycast(vStartingPoint, -Vector3.up, out m_oHit, m_kfRayDistance, Movement.Collision.CollisionLayer))
		{
			return m_oHit.distance;
		}

		return float.MinValue;
	}

	public void ResetGravity()
	{
		m_oMovingPlatform = null;
		m_oRootTransform.parent = m_trParent;
		m_bGrounded = false;
		m_bSliding = false;
	}


	// ============================= PROPERTIES ============================= //

	public float GravityValue
	{ 
		get { return m_fGravity; }
    }

    public bool IsGrounded
	{ 
		get { return m_bGrounded; }
	}

    public MovingPlatform UsedMovingPlatform
    {
        get { return m_oMovingPlatform; }
    }

    public bool IsOnMovingPlatform
    {
        get { return (m_oMovingPlatform != null); }
    }

}
