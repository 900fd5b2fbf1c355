/*
 * Drives an object toward a target point over repeated Move calls. ReachPoint sets a starting
 * speed, a target speed and a signed acceleration. Move integrates the speed while accelerating,
 * caps it at the maximum, and once the distance travelled reaches the braking distance it switches
 * to deceleration until the speed changes sign and the move stops. Speed, acceleration and
 * position live on the shared Movement object, which jump, gravity, floating, grab, climbing and
 * collision components also use, and their events feed back here. Falling off an edge brakes the
 * move but keeps the target, so landing can resume it.
 */
using UnityEngine;

public class BaseMove : BaseMovementComponent
{
    public delegate void MoveEvent();

    public event MoveEvent OnStartMoving;
    public event MoveEvent OnFinishMoving;

    private const string m_ksMoving = "Moving";
    private const string m_ksRotating = "Rotating";

    /// <summary>
    /// Sentinel: a point with every component at this value means there is no target to resume.
    /// </summary>
    protected const float m_kfInvalidPointToReach = -999f;

    [SerializeField]
    protected float m_fMinDistanceForMove = 0.5f;
    [SerializeField]
    protected float m_fMovingTime = 1f;
    [SerializeField]
    private float m_fMinHeightToStopAfterFall = 0.5f;

    protected Vector3 m_v3DecelerationPoint = Vector3.zero;

    [SerializeField]
    protected Vector3 m_v3MinSpeed;
    [SerializeField]
    protected Vector3 m_v3MaxSpeed;
    [SerializeField]
    protected Vector3 m_v3Acceleration;
    [SerializeField]
    protected Vector3 m_v3Deceleration;
    [SerializeField]
    protected Vector3 m_v3DecelerationWhenFalling;

    [SerializeField]
    protected bool m_bDebug;

    protected Vector3 m_v3TargetSpeed;
    /// <summary>
    /// Working copy of the speed; it is integrated and clamped here, then written to
    /// Movement.Speed.
    /// </summary>
    protected Vector3 m_v3SpeedUpdate;

    /// <summary>
    /// Distance after which braking starts, and distance covered since the last start or brake;
    /// both are reset to 0 by a stop.
    /// </summary>
    protected float m_fDistanceToMake;
    protected float m_fDistanceMoved;
    /// <summary>
    /// float.MinValue means no fall is being tracked; otherwise this holds the y at which the
    /// character left the ground.
    /// </summary>
    protected float m_fStartFallingY = float.MinValue;

    protected bool m_bStopping;
    protected bool m_bAccelerating;
    protected bool m_bMovingToPoint;

    protected Vector3 m_v3PointToReach = Vector3.one * m_kfInvalidPointToReach;
    protected Vector3 m_v3Dir = Vector3.zero;

    protected bool m_bGoingRight = true;

    public bool IsMoving
    {
        get
        {
            return m_bMovingToPoint;
        }
    }


    public bool CanStillMoveAfterFall
    {
        get
        {
            // Falling from y 3 with threshold 0.5: at y 2.7 the drop is 0.3 and the move may
            // resume; at 2.4 it is 0.6 and it may not.
            return m_fStartFallingY == float.MinValue || m_fStartFallingY - Movement.CurrentPosition.y < m_fMinHeightToStopAfterFall;
        }
    }

	public bool GoingRight
	{
        get { return m_bGoingRight; }
        set
        {
            // Only the flag changes; the visible facing is applied by UpdateRotation.
            if ( value != m_bGoingRight )
            {
                m_bGoingRight = value;
            }
        }
	}


    public float MaxSpeedOnGround
    {
        get { return m_v3MaxSpeed.x; }
    }


    public float MinSpeedOnGround
    {
        get { return m_v3MinSpeed.x; }
    }


    public float MinDistanceForMove
    {
        get { return m_fMinDistanceForMove; }
    }


    public float MinHeightToStopAfterFall
    {
        get { return m_fMinHeightToStopAfterFall; }
    }

    #region Unity methods
    protected override void Awake()
    {
        base.Awake();
    }


    protected virtual void OnEnable()
    {
        if ( Movement.Collision != null )
        {
            // Hitting something ahead, or starting to climb or grab, ends the move without
            // OnFinishMoving. Landing, the end of a jump and starting to float try to resume the
            // stored target.
            Movement.Collision.OnCollisionForward += CollidedForward;
        }

        if ( Movement.Climbing != null )
        {
            Movement.Climbing.OnStartClimbing += StopMoveAndDontLaunchEvent;
        }

        if ( Movement.Grab != null )
        {
            Movement.Grab.OnStartGrab += StopMoveAndDontLaunchEvent;
        }

        if ( Movement.Gravity != null )
        {
            Movement.Gravity.OnStartGrounded += TryToReachPointAgain;
            // Leaving the ground brakes the move with the falling deceleration.
            Movement.Gravity.OnFinishGrounded += Falling;
        }

        if ( Movement.Jump != null )
        {
            Movement.Jump.OnFinishJumping += TryToReachPointAgain;
            Movement.Jump.OnStartJumping += JumpStarted;
        }
		
		if (Movement.Floating != null)
		{
			Movement.Floating.OnWaterEnter += FallInWater;

			Movement.Floating.OnStartFloating += TryToReachPointAgain;
		}
    }


    protected virtual void OnDisable()
    {
        // Mirrors OnEnable, so no handler stays attached while the component is disabled.
        if ( Movement.Collision != null )
        {
            Movement.Collision.OnCollisionForward -= CollidedForward;
        }

        if ( Movement.Climbing != null )
        {
            Movement.Climbing.OnStartClimbing -= StopMoveAndDontLaunchEvent;
        }

        if ( Movement.Grab != null )
        {
            Movement.Grab.OnStartGrab -= StopMoveAndDontLaunchEvent;
        }

        if ( Movement.Gravity != null )
        {
            Movement.Gravity.OnStartGrounded -= TryToReachPointAgain;
            Movement.Gravity.OnFinishGrounded -= Falling;
        }

        if ( Movement.Jump != null )
        {
            Movement.Jump.OnFinishJumping -= TryToReachPointAgain;
            Movement.Jump.OnStartJumping -= JumpStarted;
        }
		
		if (Movement.Floating != null)
		{
			Movement.Floating.OnWaterEnter -= FallInWater;
			Movement.Floating.OnStartFloating -= TryToReachPointAgain;
		}
    }
    #endregion // Unity methods


    #region BaseMove methods
    public virtual void Move( float fDeltaTime )
    {
        // Order matters: speed is integrated and capped first, then the stop check may switch to
        // braking, and only then is the position advanced with the resulting speed.
        if ( m_bAccelerating )
        {
            UpdateSpeed( fDeltaTime );
            CheckSpeedUpdated();
        }

        ComputeReachPoint();

        UpdateCurrentPosition( fDeltaTime );
    }


    // can still update the speed even if we are not moving anymore -> so the player is still controllable after being hit for example
    protected virtual void UpdateCurrentPosition( float fDeltaTime )
    {
        Vector3 v3Position = Movement.CurrentPosition;
        // The sign of the speed is dropped and direction comes from m_v3Dir, which braking leaves
        // unchanged, so the object slows along the same line.
        Movement.CurrentPosition += Movement.Speed.magnitude * m_v3Dir * fDeltaTime;
        m_fDistanceMoved += GetDistance( v3Position );
    }


    private void StopMoveAndLaunchEvent()
    {
        StopMove( true );
    }


    private void CollidedForward()
    {
        // Being blocked ahead stops the move unless the character is rising in a jump, so hitting
        // a wall while falling still stops it.
        if ( Movement.Jump == null || !Movement.Jump.IsJumping || Movement.Speed.y < 0 )
        {
            StopMove( false );
        }
    }

    protected void StopMoveAndDontLaunchEvent()
    {
        StopMove( false );
    }


    public virtual void StopMove( bool bLaunchEvent = true )
    {
		// Resets the target to the sentinel so TryToReachPointAgain will not resume it, and zeroes
		// the distances so CheckPositionForStopping stays false.
		m_v3PointToReach = m_kfInvalidPointToReach * Vector3.one;
        m_v3Dir = Vector3.zero;
        m_fDistanceMoved = 0;
        m_fDistanceToMake = 0;
        // Uses the Vector3 overloads: speed is replaced (a ground mover keeps y) and acceleration
        // is set to zero outright.
        UpdateSpeed( Vector3.zero );
        UpdateAcceleration( Vector3.zero );
        m_bMovingToPoint = false;
        m_bStopping = false;
        m_bAccelerating = false;
        m_fStartFallingY = float.MinValue;

        if ( bLaunchEvent && OnFinishMoving != null )
        {
            OnFinishMoving();
        }
    }


    public virtual void ResetMove()
    {
        StopMove( false );

        m_bGoingRight = true;
    }


    public virtual bool CheckMinDistanceForMove( Vector3 v3PointToReach )
    {
        // Strictly greater, so a point exactly at the minimum distance does not start a move.
        return Vector3.Distance( Movement.CurrentPosition, v3PointToReach ) > m_fMinDistanceForMove;
    }


    protected virtual Vector3 GetInitialSpeed( Vector3 v3PointToReach )
    {
        // Keeps the current speed when x speed is non-zero; from rest it uses the minimum speed,
        // signed by which side of x the target is on.
        return ( Movement.Speed.x != 0 ) ? Movement.Speed : ( ( Movement.CurrentPosition.x > v3PointToReach.x ) ? -m_v3MinSpeed : m_v3MinSpeed );
    }


    protected virtual Vector3 GetTargetSpeed( Vector3 v3PointToReach )
    {
        // A target with the same x counts as rightward.
        return ( Movement.CurrentPosition.x > v3PointToReach.x ) ? -m_v3MaxSpeed : m_v3MaxSpeed;
    }


    protected virtual Vector3 GetDirection( Vector3 v3PointToReach )
    {
        return ( v3PointToReach - Movement.CurrentPosition ).normalized;
    }


    public virtual void ReachPoint( Vector3 v3PointToReach )
    {
        ReachPoint( v3PointToReach, true );
    }


    public virtual void ReachPoint( Vector3 v3PointToReach, bool bStartMoveEvent )
    {
        if ( CheckMinDistanceForMove( v3PointToReach ) )
        {
            m_v3Dir = GetDirection( v3PointToReach );

            Vector3 v3InitialSpeed = GetInitialSpeed( v3PointToReach );
            m_v3TargetSpeed = GetTargetSpeed( v3PointToReach );

            if ( m_bMovingToPoint )
            {
                // The target now lies behind the current motion, so the initial speed is negated
                // and the character turns at once at the same speed: moving at x speed 3 toward a
                // new target on the left restarts at -3.
                if ( Movement.Speed.x > 0 && v3PointToReach.x < Movement.CurrentPosition.x
                     ||
                     Movement.Speed.x < 0 && v3PointToReach.x > Movement.CurrentPosition.x )
                {
                    v3InitialSpeed = -v3InitialSpeed;
                    MoveTween( v3InitialSpeed, m_v3TargetSpeed, false, bStartMoveEvent, v3PointToReach );
                    ExecuteGoToPoint( v3PointToReach );
                }
                else
                {
                    MoveTween( v3InitialSpeed, m_v3TargetSpeed, false, bStartMoveEvent, v3PointToReach );
                    ExecuteGoToPoint( v3PointToReach );
                }
            }
            else
            {
                MoveTween( v3InitialSpeed, m_v3TargetSpeed, false, bStartMoveEvent, v3PointToReach );
                ExecuteGoToPoint( v3PointToReach );
            }
        }
        else
        {
            // if we have clicked in a stopping trigger - while moving
            // if it was, it means that we have to stop, because
            // playing a clip non stop in LateUpdate whereas there is no deltatime to make the clip going forward, it makes
            // the character slip when it should remain idle
            if ( m_bMovingToPoint )
            {
                // Brakes a move in progress; at rest, a target this close does nothing.
                StartStoppingMove();
            }
        }
    }


    protected virtual float GetDistance( Vector3 v3PointToReach )
    {
        return Vector3.Distance( v3PointToReach, Movement.CurrentPosition );
    }

    private void ExecuteGoToPoint( Vector3 v3PointToReach )
    {
        m_bStopping = false;
        m_v3PointToReach = v3PointToReach;

        // Provisional distance to the target; UpdateDecelerationPoint replaces it with the
        // distance to where braking must start, except while jumping.
        m_fDistanceToMake = GetDistance( v3PointToReach );
        m_fDistanceMoved = 0.0f;

        // Runs after MoveTween, so the signs use the new facing and the speed just set.
        UpdateAcceleration( true );
        UpdateDecelerationPoint();
    }


    protected virtual void InitializeSpeed( Vector3 v3InitialSpeed )
    {
        Movement.Speed = m_v3SpeedUpdate = v3InitialSpeed;
    }


    protected virtual void MoveTween( Vector3 v3InitialSpeed, Vector3 v3TargetSpeed, bool bStopMoveEvent, bool bStartMoveEvent, Vector3 v3PointToReach )
    {
        InitializeSpeed( v3InitialSpeed );

        m_bStopping = bStopMoveEvent;
        m_bMovingToPoint = true;

        // Equal speeds leave m_bAccelerating as it was, since it is never cleared here.
        if ( v3TargetSpeed != v3InitialSpeed )
        {
            m_bAccelerating = true;
        }

		if (!m_bStopping)
		{
			// Facing is updated only when starting a move, since a stop passes a placeholder
			// point.
			m_bGoingRight = ( v3PointToReach.x < Movement.CurrentPosition.x ) ? false : true;
		    UpdateRotation();
		}

        if ( bStartMoveEvent && OnStartMoving != null )
        {
            OnStartMoving();
        }
    }


    protected virtual void ClampMaxSpeed()
    {
        m_v3SpeedUpdate.x = Mathf.Clamp( m_v3SpeedUpdate.x, -m_v3MaxSpeed.x, m_v3MaxSpeed.x );
        m_v3SpeedUpdate.y = Mathf.Clamp( m_v3SpeedUpdate.y, -m_v3MaxSpeed.y, m_v3MaxSpeed.y );
        m_v3SpeedUpdate.z = Mathf.Clamp( m_v3SpeedUpdate.z, -m_v3MaxSpeed.z, m_v3MaxSpeed.z );
        Movement.Speed = m_v3SpeedUpdate;
    }


    protected virtual void CheckSpeedUpdated()
    {
		bool bClampedSpeed = false;
		// During a normal move, going past the maximum on x ends acceleration and caps the speed,
		// which gives the cruise speed.
		if ( !m_bStopping )
        {
            if ( m_v3SpeedUpdate.x > m_v3MaxSpeed.x || m_v3SpeedUpdate.x < -m_v3MaxSpeed.x )
            {
				bClampedSpeed = true;
            }
		}

        if ( m_bStopping )
        {
            // check if - accel is negative and speed negative or accel positive and speed positive
            if ( Movement.Acceleration.x < 0 && m_v3SpeedUpdate.x < 0
                 ||
                 Movement.Acceleration.x > 0 && m_v3SpeedUpdate.x > 0 )
            {
				//check if was on a platform. Because in that platform, if we are on ground, we are not "Moving"
				if ( Movement.Gravity == null || Movement.Gravity.IsGrounded || Movement.Floating == null ||Movement.Floating.IsFloating )
				{
	                // A full stop resets the target. When gravity and floating both exist and the
	                // character is neither grounded nor floating, only acceleration ends, so the
	                // target survives for TryToReachPointAgain.
	                StopMoveAndLaunchEvent();
				}
                m_bAccelerating = false;
            }
        }
		else if ( bClampedSpeed )
		{
			ClampMaxSpeed();
			m_bAccelerating = false;
		}
    }


    protected virtual void UpdateSpeed( float fDeltaTime )
    {
        // Integrates every axis, unlike the ground override.
        m_v3SpeedUpdate += Movement.Acceleration * fDeltaTime;
        Movement.Speed = m_v3SpeedUpdate;
    }


    protected virtual void UpdateSpeed( Vector3 v3Speed )
    {
        Movement.Speed = m_v3SpeedUpdate = v3Speed;
    }


    protected virtual void UpdateAcceleration( bool bAccelOrDecel )
    {
        UpdateAcceleration( bAccelOrDecel, GetAccel( bAccelOrDecel ) );
    }


    protected virtual void UpdateAcceleration( bool bAccelOrDecel, Vector3 v3Accel )
    {
        Vector3 v3;
        // At rest no acceleration applies; otherwise accelerating points along the facing and
        // decelerating against it, so going left with deceleration (6,0,0) gives (6,0,0).
        if ( Movement.Speed == Vector3.zero )
        {
            v3 = Vector3.zero;
        }
        else if ( m_bGoingRight )
        {
            v3 = ( bAccelOrDecel ) ? v3Accel : -v3Accel;
        }
        else
        {
            v3 = ( bAccelOrDecel ) ? -v3Accel : v3Accel;
        }

        Movement.Acceleration = v3;
    }


    protected virtual void UpdateAcceleration( Vector3 v3Accel )
    {
        Movement.Acceleration = v3Accel;
    }


    protected virtual Vector3 GetAccel( bool bAccelOrDecel )
    {
        return ( bAccelOrDecel ) ? m_v3Acceleration : m_v3Deceleration;
    }


    public void UpdateRotation()
    {
        if ( m_bGoingRight )
        {
            Movement.Rotation.RotateToRight( false, -1f );
        }
        else
        {
            Movement.Rotation.RotateToLeft( false, -1f );
        }
    }


    protected virtual bool CheckPositionForStopping()
    {
        // A zero distance means no braking point is set, so a finished or already-braking move
        // never retriggers.
        return ( m_fDistanceToMake > 0 && m_fDistanceMoved >= m_fDistanceToMake );
    }


    protected virtual void UpdateDecelerationPoint()
    {
        if ( Movement.Jump == null || !Movement.Jump.IsJumping )
        {
            //basic calculation to know at which point you must stop. 
            if ( m_bMovingToPoint && !m_bStopping )
            {
                int iDir = ( m_bGoingRight ) ? -1 : 1;
                // Per axis: target plus max speed squared over iDir times deceleration; going
                // right with target 10, max 4 and deceleration 8 gives x = 10 - 16/8 = 8.
                m_v3DecelerationPoint.x = ( iDir * m_v3Deceleration.x * m_v3PointToReach.x
                                            +
                                            m_v3MaxSpeed.x * m_v3MaxSpeed.x )
                                            / ( iDir * m_v3Deceleration.x );

                m_v3DecelerationPoint.y = ( iDir * m_v3Deceleration.y * m_v3PointToReach.y
                                           + 
                                           m_v3MaxSpeed.y * m_v3MaxSpeed.y )
                                           / ( iDir * m_v3Deceleration.y );

                m_v3DecelerationPoint.z = ( iDir * m_v3Deceleration.z * m_v3PointToReach.z
                                           + 
                                           m_v3MaxSpeed.z * m_v3MaxSpeed.z )
                                           / ( iDir * m_v3Deceleration.z );

                // Braking starts once the distance from here to that point has been covered.
                m_fDistanceToMake = GetDistance( m_v3DecelerationPoint );
            }
        }
    }


    protected virtual void ComputeReachPoint()
    {
        // don't compute reach point if we are climbing of the edge of the level
        if ( Movement.Climbing == null || !Movement.Climbing.IsClimbing )
        {
            // When gravity and floating both exist and the character is neither grounded nor
            // floating, it keeps moving past the braking point.
            if ( m_bMovingToPoint && !m_bStopping && CheckPositionForStopping() )
            {
                // check if on ground or floating to stop. It means that we were moving on a platform
                if ( Movement.Gravity == null || Movement.Gravity.IsGrounded || Movement.Floating == null || Movement.Floating.IsFloating )
                {
                    StartStoppingMove();
                }
            }
        }
    }


    protected virtual void Falling()
    {
        // Walking off an edge rather than jumping brakes the move and records the height, so
        // landing can measure the drop.
        if ( Movement.Jump != null && !Movement.Jump.IsJumping )
        {
            if ( IsMoving )
            {
                StartStoppingMove( m_v3DecelerationWhenFalling );
            }
            m_fStartFallingY = Movement.CurrentPosition.y;
        }
    }


    protected virtual void FallInWater()
    {
        // Only a jump that lands in water is braked here.
        if ( Movement.Jump != null && Movement.Jump.IsJumping )
        {
            StartStoppingMove( m_v3DecelerationWhenFalling );
        }
    }


    protected virtual void JumpStarted()
    {
    }


    public void ResetPointToReach()
    {
        m_v3PointToReach = Vector3.one * m_kfInvalidPointToReach;
    }


    public virtual void TryToReachPointAgain()
    {
        // Landing events during a jump are ignored; OnFinishJumping calls this again once
        // IsJumping is false.
        if ( Movement.Jump != null && Movement.Jump.IsJumping )
        {
            return;
        }

        // check if we were flying, and if we should re-reach point after falling
        if ( !CanStillMoveAfterFall )
        {
            StopMove( true );
        }
        else
        {
            // Resumes only when not floating and a target is stored; every other case below ends
            // in StopMove with OnFinishMoving.
            if ( ( Movement.Floating == null || !Movement.Floating.IsFloating ) && m_v3PointToReach != Vector3.one * m_kfInvalidPointToReach )
            {
                ReachPoint( m_v3PointToReach );
            }
            else
            {
                if ( m_v3PointToReach == Vector3.one * m_kfInvalidPointToReach )
                {
                    StopMove( true );
                }
                else if ( Movement.Floating != null && Movement.Floating.IsFloating )
                {
                    StopMove( true );
                }
            }
        }

        // Fall tracking ends on each call that gets past the jump check, whatever the outcome.
        m_fStartFallingY = float.MinValue;
    }
	

	protected virtual Vector3 GetStopSpeed()
	{
		// Target speed for braking; overrides can keep components that must survive a stop.
		return Vector3.zero;
	}


	private void StartStoppingMove()
	{
		StartStoppingMove( GetAccel( false ) );
	}


	private void StartStoppingMove( Vector3 v3Decel )
	{
		Vector3 v3Stop = GetStopSpeed();

		// With stopping set, MoveTween keeps the facing and raises no start event. It sets
		// m_bAccelerating only if the current speed differs from the stop speed, and that flag
		// keeps UpdateSpeed running while braking.
		MoveTween( Movement.Speed, v3Stop, true, false, Vector3.zero );
		UpdateAcceleration( false, v3Decel );

        // Zeroed distances keep ComputeReachPoint from restarting the brake, while the target
        // point is kept for a later resume.
        m_bStopping = true;
        m_fDistanceMoved = 0;
        m_fDistanceToMake = 0;
	}


    public void ResetStartFallingDistance()
    {
        m_fStartFallingY = float.MinValue;
    }
    #endregion // BaseMove methods
}
