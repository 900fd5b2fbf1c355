/*
 * Starts jumps by adding vertical speed and, for sideways jumps, by asking the move component to
 * head a short distance left or right. A jump is allowed on the ground, while floating, or while
 * grabbing a ledge but not climbing. m_bJumping stays true until the gravity, floating, grab or
 * climbing component reports a resting state, which JumpFinished turns into a single
 * OnFinishJumping. Pushing toward a grabbed ledge hands control to climbing through
 * OnClimbFromJump instead of jumping.
 */
using UnityEngine;

public class BaseJump : BaseMovementComponent
{
    public delegate void JumpEvent();

    public event JumpEvent OnStartJumping;
    public event JumpEvent OnFinishJumping;
    public event JumpEvent OnClimbFromJump;

    [SerializeField]
    protected float m_fJumpForce;

    protected bool m_bJumping;
    

    public bool IsJumping
    {
        get { return m_bJumping; }
    }

    #region Unity methods
    protected override void Awake()
    {
        base.Awake();

        // Both are needed: CanJump reads Gravity and sideways jumps drive Move.
        if ( Movement.Gravity == null )
        {
            Debug.LogError( gameObject.name + " - Jump can't be used without Gravity!" );
        }

        if ( Movement.Move == null )
        {
            Debug.LogError( gameObject.name + " - Jump can't be used without Move!" );
        }
    }


    private void OnEnable()
    {
        // Each of these states ends a jump, so the flag clears whichever way the character comes
        // to rest.
        Movement.Gravity.OnStartGrounded += JumpFinished;

        if ( Movement.Floating != null )
        {
            Movement.Floating.OnStartFloating += JumpFinished;
        }

        if ( Movement.Grab != null )
        {
            Movement.Grab.OnStartGrab += JumpFinished;
        }

        if ( Movement.Climbing != null )
        {
            Movement.Climbing.OnStartClimbing += JumpFinished;
        }
    }


    private void OnDisable()
    {
        Movement.Gravity.OnStartGrounded -= JumpFinished;

		if (Movement.Floating != null)
		{
			Movement.Floating.OnStartFloating -= JumpFinished;
		}
		
		if (Movement.Grab != null)
		{
			Movement.Grab.OnStartGrab -= JumpFinished;
		}
		
		if (Movement.Climbing != null)
		{
			Movement.Climbing.OnStartClimbing -= JumpFinished;
		}
    }
    #endregion // Unity methods


    #region BaseJump methods
    protected virtual bool CanJump()
    {
        // && binds tighter than ||, so this reads: grounded, or floating, or grabbed while not
        // climbing.
        return ( Movement.Gravity.IsGrounded
                 ||
                 Movement.Floating != null && Movement.Floating.IsFloating
                 ||
                 ( Movement.Grab != null && Movement.Grab.IsGrabbed ) && ( Movement.Climbing == null || !Movement.Climbing.IsClimbing ) );
    }


    public virtual bool Jump( int iDirection )
    {
        if ( CanJump() )
        {
            // if we are not moving and we want to jump in place, do it - and don't consider we are grabbing a ledge
            if ( iDirection == 0 && Movement.Speed.x == 0 && ( Movement.Grab == null || !Movement.Grab.IsGrabbed ) )
            {
                JumpToUp();
                return true;
            }
            else
            {
                if ( iDirection == 0 )
                {
                    // A zero direction with horizontal speed, or while grabbing, jumps the way the
                    // character faces.
                    iDirection = ( Movement.Move.GoingRight ) ? 1 : -1;
                }


                if ( Movement.Grab == null || !Movement.Grab.IsGrabbed )
                {
                    JumpToDirection( iDirection );
                    return true;
                }
                else if ( ( ( iDirection > 0 && Movement.Move.GoingRight ) || ( iDirection < 0 && !Movement.Move.GoingRight ) ) && Movement.Climbing != null )
                {
                    if ( CanClimb() && OnClimbFromJump != null )
                    {
                        OnClimbFromJump();
                    }

                    return false;
                }
                else
                {
                    // Pushing away from the ledge, or having no climbing component, jumps off in
                    // that direction.
                    JumpToDirection( iDirection );
                    return true;
                }
            }
        }

        return false;
    }


    protected virtual bool CanClimb()
    {
        return true;
    }


    /// <summary>
    /// for when used by a second jump
    /// </summary>
    public void ResetJump()
    {
        // Clears the flag without raising OnFinishJumping.
        m_bJumping = false;
    }


    protected virtual void JumpToUp()
    {
        UnityEngine.Vector3 v3Speed = Movement.Speed;
        // A falling speed is reduced by the force, e.g. -3 with force 10 gives 7; an upward speed
        // is replaced, so 2 becomes 10 rather than 12.
        if ( v3Speed.y <= 0 )
        {
            v3Speed.y += m_fJumpForce;
        }
        else
        {
            v3Speed.y = m_fJumpForce;
        }

        Movement.Speed = v3Speed;

        m_bJumping = true;

        if ( OnStartJumping != null )
        {
            OnStartJumping();
        }
    }


    protected virtual void JumpToDirection( int iDirection )
    {
        // Moving comes first because ReachPoint computes the braking point only while IsJumping is
        // false. The base InitializeSpeed also replaces the whole speed vector, which would erase
        // the vertical speed set by JumpToUp.
        MoveToDirection( iDirection );
        JumpToUp();
    }


    protected void MoveToDirection( int iDirection )
    {
        UnityEngine.Vector3 v3PointToReach = Movement.CurrentPosition;
        // With a positive MinDistanceForMove, twice that distance passes ReachPoint's strict
        // minimum check; ReachPoint is called without OnStartMoving.
        v3PointToReach.x += ( iDirection > 0 ? Movement.Move.MinDistanceForMove * 2f : -( Movement.Move.MinDistanceForMove * 2f ) );

        Movement.Move.ReachPoint( v3PointToReach, false );
    }


    protected virtual void JumpFinished()
    {
        // Resting events also arrive when no jump is under way; this guard makes OnFinishJumping
        // fire once per jump.
        if ( m_bJumping )
        {
            m_bJumping = false;

            if ( OnFinishJumping != null )
            {
                OnFinishJumping();
            }
        }
    }
    #endregion // BaseJump methods
}
