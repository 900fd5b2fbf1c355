/// <summary>
/// Restricts the inherited point-to-point movement to the horizontal x axis, so vertical speed is
/// left to other code. Each override reads Movement.Speed, changes x (plus z for a stop or a set
/// speed), and writes it back, so the vertical speed from a jump survives when a walk starts,
/// steers or stops. Distances, directions, target speeds and the braking point are measured on x
/// alone. A target above or below the character therefore counts as reached once the x coordinates
/// are close.
/// </summary>
public class BaseGroundMove : BaseMove
{
    #region Unity methods
    #endregion // Unity methods

    #region BaseMove methods
    protected override void UpdateSpeed( UnityEngine.Vector3 v3Speed )
    {
        // Starts from the live speed so y is kept and only x and z are replaced; StopMove's zero
        // speed halts walking without cancelling vertical motion.
        m_v3SpeedUpdate = Movement.Speed;
        m_v3SpeedUpdate.x = v3Speed.x;
        m_v3SpeedUpdate.z = v3Speed.z;
        Movement.Speed = m_v3SpeedUpdate;
    }


    protected override void UpdateSpeed( float fDeltaTime )
    {
        m_v3SpeedUpdate = Movement.Speed;
        // Integrates only x: speed.x 2, acceleration.x 8 and delta 0.1 give 2.8, while y and z
        // stay as they were.
        m_v3SpeedUpdate.x += Movement.Acceleration.x * fDeltaTime;
        Movement.Speed = m_v3SpeedUpdate;
    }


    protected override UnityEngine.Vector3 GetStopSpeed()
    {
		UnityEngine.Vector3 v3Stop = Movement.Speed;
		// The braking target keeps the current vertical speed, so only horizontal motion is
		// brought to zero.
		v3Stop.x = v3Stop.z = 0.0f;
		return v3Stop;
    }


    protected override UnityEngine.Vector3 GetDirection( UnityEngine.Vector3 v3PointToReach )
    {
        UnityEngine.Vector3 v3Direction = UnityEngine.Vector3.zero;

            // Direction is a unit step on x only; a target with the same x counts as rightward.
            if ( v3PointToReach.x < Movement.CurrentPosition.x )
            {
                v3Direction.x = -1;
            }
            else
            {
                v3Direction.x = 1;
            }

        return v3Direction;
    }


    public override bool CheckMinDistanceForMove( UnityEngine.Vector3 v3PointToReach )
    {
        // Uses horizontal distance, so a point straight above or below never starts a move.
        return GetDistance( v3PointToReach ) > m_fMinDistanceForMove;
    }


    protected override UnityEngine.Vector3 GetInitialSpeed( UnityEngine.Vector3 v3PointToReach )
    {
        UnityEngine.Vector3 v = Movement.Speed;
        // Keeps the current x speed if already moving; from rest it starts at the minimum speed
        // toward the target, e.g. at x 5 heading for x 2 with minimum 1 it starts at -1.
        v.x = ( Movement.Speed.x != 0 ) ? Movement.Speed.x : ( ( Movement.CurrentPosition.x > v3PointToReach.x ) ? -m_v3MinSpeed.x : m_v3MinSpeed.x );
        return v;
    }


    protected override UnityEngine.Vector3 GetTargetSpeed( UnityEngine.Vector3 v3PointToReach )
    {
		UnityEngine.Vector3 v = m_v3TargetSpeed;
		// Only x is set, to plus or minus the maximum speed; y and z keep what the previous target
		// speed held.
		v.x = ( Movement.CurrentPosition.x > v3PointToReach.x ) ? -m_v3MaxSpeed.x : m_v3MaxSpeed.x;
		return v;
    }


    protected override float GetDistance( UnityEngine.Vector3 v3PointToReach )
    {
        return UnityEngine.Mathf.Abs( v3PointToReach.x - Movement.CurrentPosition.x );
    }


    protected override void InitializeSpeed( UnityEngine.Vector3 v3InitialSpeed )
    {
        m_v3SpeedUpdate = Movement.Speed;
        // Only x is initialised, so the vertical speed a jump has just set is not overwritten.
        m_v3SpeedUpdate.x = v3InitialSpeed.x;
        Movement.Speed = m_v3SpeedUpdate;
    }
    

    protected override void ClampMaxSpeed()
    {
        // Clamps the working copy that UpdateSpeed has just loaded from Movement.Speed, leaving y
        // and z untouched.
        m_v3SpeedUpdate.x = UnityEngine.Mathf.Clamp( m_v3SpeedUpdate.x, -m_v3MaxSpeed.x, m_v3MaxSpeed.x );
        Movement.Speed = m_v3SpeedUpdate;
    }


    protected override UnityEngine.Vector3 GetAccel( bool bAccelOrDecel )
    {
        UnityEngine.Vector3 v3Accel = UnityEngine.Vector3.zero;
        v3Accel.x = m_v3Acceleration.x;

        UnityEngine.Vector3 v3Decel = UnityEngine.Vector3.zero;
        v3Decel.x = m_v3Deceleration.x;

        return bAccelOrDecel ? v3Accel : v3Decel;
    }


    protected override void UpdateDecelerationPoint()
    {
        if ( Movement.Jump == null || !Movement.Jump.IsJumping )
        {
            //basic calculation to know at which point you must stop. 
            if ( m_bMovingToPoint && !m_bStopping )
            {
                int iDir = ( m_bGoingRight ) ? -1 : 1;
                // Equals target x plus MaxSpeed.x squared over iDir times deceleration.x: going
                // right with target 10, max speed 4 and deceleration 8 gives 10 - 16/8 = 8.
                m_v3DecelerationPoint.x = ( iDir * m_v3Deceleration.x * m_v3PointToReach.x
                                            +
                                            m_v3MaxSpeed.x * m_v3MaxSpeed.x )
                                            / ( iDir * m_v3Deceleration.x );

                m_fDistanceToMake = GetDistance( m_v3DecelerationPoint );
            }
        }
    }


    protected override void UpdateCurrentPosition( float fDeltaTime )
    {
        UnityEngine.Vector3 v = Movement.CurrentPosition;
        // Moves by the whole speed vector, vertical part included, but adds only the horizontal
        // step to the progress compared with m_fDistanceToMake.
        Movement.CurrentPosition += Movement.Speed * fDeltaTime;
        m_fDistanceMoved += GetDistance( v );
    }


    protected override void UpdateAcceleration( bool bAccelOrDecel, UnityEngine.Vector3 v3Accel )
    {
        UnityEngine.Vector3 v3 = Movement.Acceleration;
        // Tests x speed only, so a character at horizontal rest that is rising or falling gets no
        // horizontal acceleration.
        if ( Movement.Speed.x == 0 )
        {
            v3.x = 0;
        }
        else if ( m_bGoingRight )
        {
            // Going right, acceleration is positive and deceleration negative; going left the
            // signs swap.
            v3.x = ( bAccelOrDecel ) ? v3Accel.x : -v3Accel.x;
        }
        else
        {
            v3.x = ( bAccelOrDecel ) ? -v3Accel.x : v3Accel.x;
        }

        Movement.Acceleration = v3;
    }
    #endregion // BaseMove methods
}
