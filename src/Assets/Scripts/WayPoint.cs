/*
 * Models one rotatable junction of the pipe puzzle. Its direction selects one of four sets, each
 * made of path elements with forward flags and of neighbouring waypoints. Flow arrives from a path
 * element (Execute) or from a neighbour (ExecuteFromWayPoint). After a delay SetPathAndExecute
 * passes it on, with the speed multiplied by m_fSpeedFactor, to every neighbour and path in the
 * current set, but only if the direction is a valid entry direction. A tap-driven rotation stops
 * what this waypoint fed, turns it 90 degrees, and on completion resumes flow from a finished path
 * or a running neighbour. Stops and speed-factor changes spread through the graph with guards
 * against looping back.
 */
using LantaRa;
using System;
using PRIRALIX;
using UnityEngine;

public class WayPoint : MonoBehaviour
{
    /// <summary>
    /// Order matters: Rotate adds one modulo 4, so the cycle is UP, RIGHT, DOWN, LEFT, UP.
    /// </summary>
    public enum eWayPointDirection
    {
        UP,
        RIGHT,
        DOWN,
        LEFT
    }

    #region Const
    private const String mk_sRotationSound				= "sfx_objects_pipePuzzle_valve";
    private const string m_ksFinalPuzzle				  = "FinalPuzzle";
    /// <summary>
    /// Prefix of the SaveLoad key for each waypoint's direction; the GameObject name is appended,
    /// so waypoints with the same name share one key.
    /// </summary>
    private const string m_ksSolvedWayPoint				= "SolvedWayPoint_";
    #endregion

    [SerializeField]
    private float m_fSpeedFactor 						      = 1f;
    [SerializeField]
    private float m_fRotationTime						      = 0.5f;
    /// <summary>
    /// Seconds between accepting flow and passing it on; skipped when the puzzle is saved as
    /// solved.
    /// </summary>
    [SerializeField]
    private float m_fExecutionDelay						    = 0.5f;

    [SerializeField]
    private PathElement[] m_aoPossiblePaths_UP			= null;
    [SerializeField]
    private PathElement[] m_aoPossiblePaths_RIGHT		= null;
    [SerializeField]
    private PathElement[] m_aoPossiblePaths_DOWN		  = null;
    [SerializeField]
    private PathElement[] m_aoPossiblePaths_LEFT		  = null;
    /// <summary>
    /// Forward flags, index-matched with the path array of the same direction.
    /// </summary>
    [SerializeField]
    private bool[] m_abPathsForward_UP					    = null;
    [SerializeField]
    private bool[] m_abPathsForward_RIGHT				    = null;
    [SerializeField]
    private bool[] m_abPathsForward_DOWN				    = null;
    [SerializeField]
    private bool[] m_abPathsForward_LEFT				    = null;
    /// <summary>
    /// Neighbours per direction. ExecuteFromWayPoint accepts only callers in the current list, so a
    /// link carries flow only if both ends list each other in their current directions.
    /// </summary>
    [SerializeField]
    private WayPoint[] m_aoWayPoint_UP					    = null;
    [SerializeField]
    private WayPoint[] m_aoWayPoint_RIGHT				    = null;
    [SerializeField]
    private WayPoint[] m_aoWayPoint_DOWN				    = null;
    [SerializeField]
    private WayPoint[] m_aoWayPoint_LEFT				    = null;
    /// <summary>
    /// Per neighbour, whether that neighbour accepted flow from this waypoint; sized in Awake to
    /// match the neighbour arrays.
    /// </summary>
    private bool[] m_abWaypointSendingFlow_UP			  = null;
    private bool[] m_abWaypointSendingFlow_RIGHT		= null;
    private bool[] m_abWaypointSendingFlow_DOWN 		= null;
    private bool[] m_abWaypointSendingFlow_LEFT			= null;
    /// <summary>
    /// Refers to the current direction's array, so writes through it land in that direction's
    /// array.
    /// </summary>
    private bool[] m_abNextWaypointSendingFlow			= null;
    [SerializeField]
    private eWayPointDirection m_eInitialDirection		= eWayPointDirection.UP;
    /// <summary>
    /// Directions in which the waypoint carries flow at all; in any other direction
    /// CheckExecutionDirection resets its paths.
    /// </summary>
    [SerializeField]
    private eWayPointDirection[] m_aeValidEntryDirection= null;
    [SerializeField]
    private CharStateAscension m_oCharStateAscension	= null;
    private Timer m_oTimer								            = null;

    /// <summary>
    /// Factor handed along the network by ChangeSpeedFactor and set on path elements through
    /// SetSpeedChangeFactor; every stop resets it to 1.
    /// </summary>
    private float m_fSpeedChangeFactor					    = 1f;
    private WayPoint[] m_aoNextWayPoints				    = null;
    private PathElement[] m_aoCurrentPaths 				  = null;
    private bool[] m_abCurrentPathsForward				  = null;
    private eWayPointDirection m_eCurrentDirection 		= default(eWayPointDirection);
    /// <summary>
    /// Waypoint that delivered the flow, or null when it came from a path element; Rotate spares it
    /// when stopping neighbours, so the supplier keeps running.
    /// </summary>
    private WayPoint m_oSourceWaypoint					      = null;
    private float m_fEntryExecutionSpeed				    = 0f;
    /// <summary>
    /// Set true by CheckExecutionDirection whenever the direction is valid, then confirmed or
    /// cleared by CheckEnterPaths or the Stop methods.
    /// </summary>
    private bool m_bExecuting							          = false;
    /// <summary>
    /// True during the tween; incoming flow and further taps are refused meanwhile.
    /// </summary>
    private bool m_bRotating							          = false;

    [SerializeField]
    private bool m_bDebug								            = false;

    #region MonoBehaviour Implementation
    void Awake()
    {
        m_eCurrentDirection							        = m_eInitialDirection;

        m_oTimer									              = gameObject.AddComponent<Timer>();

        // Must run before SetNextWayPoint so that m_abNextWaypointSendingFlow refers to an
        // allocated array.
        m_abWaypointSendingFlow_UP					    = new bool[m_aoWayPoint_UP.Length];
        m_abWaypointSendingFlow_RIGHT				    = new bool[m_aoWayPoint_RIGHT.Length];
        m_abWaypointSendingFlow_DOWN				    = new bool[m_aoWayPoint_DOWN.Length];
        m_abWaypointSendingFlow_LEFT				    = new bool[m_aoWayPoint_LEFT.Length];

        // Sets the saved angle directly, the same one Rotate ends on per direction: UP 0, RIGHT
        // -90, DOWN -180, LEFT 90.
        if ( SaveLoad.GetInt( m_ksFinalPuzzle, 0 ) == 1 )
        {
            m_eCurrentDirection						        = (eWayPointDirection)SaveLoad.GetInt( m_ksSolvedWayPoint + this.gameObject.name, -1 );
            switch ( m_eCurrentDirection )
            {
            case eWayPointDirection.UP:
                UpdateRotation( 0f );
                break;
            case eWayPointDirection.DOWN:
                UpdateRotation( -180f );
                break;
            case eWayPointDirection.LEFT:
                UpdateRotation( 90f );
                break;
            case eWayPointDirection.RIGHT:
                UpdateRotation( -90f );
                break;
            }
        }
		
        SetNextWayPoint( m_eCurrentDirection );
    }

    void OnEnable()
    {
        if ( m_oCharStateAscension != null )
        {
            // The direction is saved when this character state reports the final puzzle finished.
            m_oCharStateAscension.OnFinalPuzzleSolvedFinished+= SaveWayPoint;
        }
    }

    void OnDisable()
    {
        if ( m_oCharStateAscension != null )
        {
            m_oCharStateAscension.OnFinalPuzzleSolvedFinished -= SaveWayPoint;
        }
    }
    #endregion

    /// <summary>
    /// Ignored while rotating. Otherwise it cancels a pending delayed execution, stops the
    /// neighbours this one fed (except its source), and resets the old direction's paths. It then
    /// switches to the next direction's sets before the tween starts.
    /// </summary>
    public void Rotate()
    {
        if ( m_bRotating == false )
        {
            m_oTimer.Discard();
            StopCurrentWayPoints( true );
            ResetCurrentPath();

            // Example: LEFT is 3, so (3 + 1) % 4 = 0 gives UP.
            m_eCurrentDirection						        = (eWayPointDirection)( ( (int)m_eCurrentDirection + 1 ) % 4 );
            SetNextWayPoint( m_eCurrentDirection );

            // Each step turns a further -90 degrees about Z, and the defaults cover the turn to
            // RIGHT (0 to -90). LEFT ends at 90 rather than -270, so the step into UP starts from
            // 90 and the step into LEFT from 180, the same pose as -180.
            float fOldRotation						        = 0f;
            float fNewRotation						        = -90f;
            switch ( m_eCurrentDirection )
            {
            case eWayPointDirection.UP:
                fOldRotation						            = 90f;
                fNewRotation						            = 0f;
                break;
            case eWayPointDirection.DOWN:
                fOldRotation						            = -90f;
                fNewRotation						            = -180f;
                break;
            case eWayPointDirection.LEFT:
                fOldRotation						            = 180f;
                fNewRotation						            = 90f;
                break;
            }

            // iTween calls UpdateRotation with each interpolated angle and RotationFinished at the
            // end; both are looked up by name, so renaming them breaks the tween.
            iTween.ValueTo(this.gameObject, iTween.Hash( 
                                            "from", fOldRotation,
                                            "to", fNewRotation,
                                            "time", m_fRotationTime,
                                            "easetype", iTween.EaseType.easeInOutSine,
                                            "onupdate", "UpdateRotation",
                                            "onupdatetarget", this.gameObject,
                                            "oncomplete", "RotationFinished",
                                            "oncompletetarget", this.gameObject ) );

            AudioManager.Play3DSoundAtPosition( mk_sRotationSound, transform.position );

            m_bRotating								        = true;
        }
    }

    private void SaveWayPoint()
    {
        // Stored as the enum's integer value, which Awake casts back.
        SaveLoad.SetInt( m_ksSolvedWayPoint + this.gameObject.name, (int)m_eCurrentDirection );
    }

    private void UpdateRotation( float fRotation )
    {
        Quaternion stQuat								    = Quaternion.identity;
        stQuat.eulerAngles								  = new Vector3( 0f, 0f, fRotation );
        transform.rotation								  = stQuat;
    }

    /// <summary>
    /// Runs when the tween ends; only a valid direction goes on to look for flow to resume.
    /// </summary>
    private void RotationFinished()
    {
        m_bRotating										      = false;

        CheckExecutionDirection();

        if ( m_bExecuting == true )
        {
            CheckEnterPaths();
        }
    }

    /// <summary>
    /// Resumes flow after a turn. A finished current path is preferred as the source, and its exit
    /// speed and factor are taken. Otherwise a neighbour that is executing and not rotating
    /// supplies ExitSpeed and SpeedChangeFactor. With a source, the whole current set is started
    /// and given the factor; without one, the waypoint stops.
    /// </summary>
    private void CheckEnterPaths()
    {
        bool bForwardDirectionFound = false;
        for (int i = 0; i < m_aoCurrentPaths.Length && bForwardDirectionFound == false; ++i)
        {
            if ( m_aoCurrentPaths[i].IsFinished == true )
            {
                m_fEntryExecutionSpeed				    = m_aoCurrentPaths[i].ExitSpeed;
                m_fSpeedChangeFactor				    = m_aoCurrentPaths[i].SpeedChangeFactor;
                bForwardDirectionFound = true;
            }
        }

        if ( bForwardDirectionFound == false )
        {
            for (int i = 0; i < m_aoNextWayPoints.Length && bForwardDirectionFound == false; ++i)
            {
                if ( m_aoNextWayPoints[i].IsExecuting == true && m_aoNextWayPoints[i].IsRotating == false )
                {
                    m_fEntryExecutionSpeed				= m_aoNextWayPoints[i].ExitSpeed;
                    m_fSpeedChangeFactor 				  = m_aoNextWayPoints[i].SpeedChangeFactor;
                    bForwardDirectionFound 				= true;
                }
            }
        }

        if ( bForwardDirectionFound == true )
        {
            for (int i = 0; i < m_aoNextWayPoints.Length; ++i)
            {
                // Neighbours already running, rotating, or not listing this waypoint refuse the
                // call.
                m_aoNextWayPoints[i].ExecuteFromWayPoint( m_fEntryExecutionSpeed * m_fSpeedFactor, this );
                m_aoNextWayPoints[i].ChangeSpeedFactor( m_fSpeedChangeFactor, this );
            }

            for (int i = 0; i < m_aoCurrentPaths.Length; ++i)
            {
                m_aoCurrentPaths[i].Execute( m_fEntryExecutionSpeed * m_fSpeedFactor, m_abCurrentPathsForward[i] );
                m_aoCurrentPaths[i].SetSpeedChangeFactor( m_fSpeedChangeFactor );
            }

            m_bExecuting							        = true;
        }
        else
        {
            m_bExecuting							        = false;
            Stop();
        }
    }

    private void CheckExecutionDirection()
    {
        // At this point true only means the direction is valid; callers decide afterwards whether
        // flow really runs.
        m_bExecuting										= false;
        for (int i = 0; i < m_aeValidEntryDirection.Length && m_bExecuting == false; ++i)
        {
            m_bExecuting									= ( m_eCurrentDirection == m_aeValidEntryDirection[i] );
        }

        if ( m_bExecuting == false )
        {
            // Resets the paths of all four directions, not only the current one.
            ResetPaths();
        }
    }

    /// <summary>
    /// Returns true only when accepted: not running, not rotating, and the caller is a neighbour in
    /// the current direction. SetPathAndExecute stores the result so it knows which neighbours to
    /// stop later.
    /// </summary>
    public bool ExecuteFromWayPoint( float fEntryExecutionSpeed, WayPoint oComingWayPoint )
    {
        if ( m_bExecuting == true || m_bRotating == true )
        {
            return false;
        }

        bool bWayPointFound							      = false;
        for (int i = 0; i < m_aoNextWayPoints.Length && bWayPointFound == false; ++i)
        {
            if ( m_aoNextWayPoints[i] == oComingWayPoint )
            {
                bWayPointFound							      = true;
                m_oSourceWaypoint						      = m_aoNextWayPoints[i];
            }
        }

        if ( bWayPointFound == true )
        {
            m_fEntryExecutionSpeed					      = fEntryExecutionSpeed;
            // With the puzzle saved as solved, flow passes at once, so the restored network lights
            // up without delays.
            if ( SaveLoad.GetInt( m_ksFinalPuzzle, 0 ) == 1 )
            {
                ActualExecute();
            }
            else
            {
                m_oTimer.Start( m_fExecutionDelay, ActualExecute );
            }
            return true;
        }

        return false;
    }

    /// <summary>
    /// Entry from a path element, which must be one of the current paths; the source waypoint is
    /// cleared because the flow did not come from a neighbour.
    /// </summary>
    public void Execute( float fEntryExecutionSpeed, PathElement oComingElement )
    {
        if ( m_bExecuting == true || m_bRotating == true )
        {
            return;
        }

        bool bElementFound							            = false;
        for (int i = 0; i < m_aoCurrentPaths.Length && bElementFound == false; ++i)
        {
            if ( m_aoCurrentPaths[i] == oComingElement )
            {
                bElementFound							        = true;
            }
        }

        if ( bElementFound == true )
        {
            m_oSourceWaypoint							        = null;
            m_fEntryExecutionSpeed						      = fEntryExecutionSpeed;
            if ( SaveLoad.GetInt( m_ksFinalPuzzle, 0 ) == 1 )
            {
                ActualExecute();
            }
            else
            {
                m_oTimer.Start( m_fExecutionDelay, ActualExecute );
            }
        }
    }

    private void ActualExecute()
    {
        // Continues with the speed stored when the flow was accepted.
        SetPathAndExecute( m_eCurrentDirection, m_fEntryExecutionSpeed );
    }

    private void SetNextWayPoint(eWayPointDirection eDirection)
    {
        switch ( eDirection )
        {
        case eWayPointDirection.UP:
            m_aoNextWayPoints						= m_aoWayPoint_UP;
            m_abNextWaypointSendingFlow				= m_abWaypointSendingFlow_UP;
            m_aoCurrentPaths						= m_aoPossiblePaths_UP;
            m_abCurrentPathsForward					= m_abPathsForward_UP;
            break;
        case eWayPointDirection.DOWN:
            m_aoNextWayPoints						= m_aoWayPoint_DOWN;
            m_abNextWaypointSendingFlow				= m_abWaypointSendingFlow_DOWN;
            m_aoCurrentPaths						= m_aoPossiblePaths_DOWN;
            m_abCurrentPathsForward					= m_abPathsForward_DOWN;
            break;
        case eWayPointDirection.LEFT:
            m_aoNextWayPoints						= m_aoWayPoint_LEFT;
            m_abNextWaypointSendingFlow				= m_abWaypointSendingFlow_LEFT;
            m_aoCurrentPaths						= m_aoPossiblePaths_LEFT;
            m_abCurrentPathsForward					= m_abPathsForward_LEFT;
            break;
        case eWayPointDirection.RIGHT:
            m_aoNextWayPoints						= m_aoWayPoint_RIGHT;
            m_abNextWaypointSendingFlow				= m_abWaypointSendingFlow_RIGHT;
            m_aoCurrentPaths						= m_aoPossiblePaths_RIGHT;
            m_abCurrentPathsForward					= m_abPathsForward_RIGHT;
            break;
        }
    }

    /// <summary>
    /// Re-selects the direction's sets, re-checks validity, then starts neighbours before paths.
    /// Each gets entry speed times m_fSpeedFactor: entry 1 with factor 1.5 sends 1.5, and a next
    /// waypoint with factor 1.5 sends 2.25.
    /// </summary>
    private void SetPathAndExecute( eWayPointDirection eDirection, float fEntryExecutionSpeed )
    {
        SetNextWayPoint( eDirection );
        m_fEntryExecutionSpeed						= fEntryExecutionSpeed;

        CheckExecutionDirection();
        if ( m_bExecuting == false )
        {
            return;
        }

        for (int i = 0; i < m_aoNextWayPoints.Length; ++i)
        {
            // Records who accepted, so StopCurrentWayPoints stops only waypoints this one fed.
            m_abNextWaypointSendingFlow[i]			= m_aoNextWayPoints[i].ExecuteFromWayPoint( m_fEntryExecutionSpeed * m_fSpeedFactor, this );
        }

        for (int i = 0; i < m_aoCurrentPaths.Length; ++i)
        {
            m_aoCurrentPaths[i].Execute( m_fEntryExecutionSpeed * m_fSpeedFactor, m_abCurrentPathsForward[i] );
        }
    }
		
    /// <summary>
    /// Full stop: resets the paths of all directions and stops every neighbour that took flow from
    /// this one. Those neighbours carry it on through Stop(WayPoint).
    /// </summary>
    public void Stop()
    {
        m_fSpeedChangeFactor						= 1f;
        m_oTimer.Discard();
        if ( m_bExecuting == true )
        {
            m_oSourceWaypoint						= null;
            m_bExecuting							= false;
            ResetPaths();

            StopCurrentWayPoints( false );
        }
    }

    /// <summary>
    /// Used by the core's Deactivate, which visits every waypoint itself, so nothing cascades;
    /// paths are reset with the parameterless StopAndReset.
    /// </summary>
    public void StopFromCore()
    {
        m_fSpeedChangeFactor						= 1f;
        m_oTimer.Discard();
        if ( m_bExecuting == true )
        {
            m_oSourceWaypoint						= null;
            m_bExecuting							= false;
            ResetPathsFromCore();
        }
    }

    /// <summary>
    /// Cascading stop from a neighbour. The caller is made the source just for
    /// StopCurrentWayPoints(true), so the stop is not sent back to it, and then cleared.
    /// </summary>
    public void Stop( WayPoint oCallingWaypoint )
    {
        m_fSpeedChangeFactor						= 1f;
        m_oTimer.Discard();
        if ( m_bExecuting == true )
        {
            m_bExecuting							= false;
            ResetPaths();

            m_oSourceWaypoint						= oCallingWaypoint;
            StopCurrentWayPoints( true );
            m_oSourceWaypoint						= null;
        }
    }

    public bool IsNextWayPoint( WayPoint oWayPoint )
    {
        for (int i = 0; i < m_aoNextWayPoints.Length; ++i)
        {
            if ( m_aoNextWayPoints[i] == oWayPoint )
            {
                return true;
            }
        }
        return false;
    }

    public bool IsCurrentPath( PathElement oPathElement )
    {
        for (int i = 0; i < m_aoCurrentPaths.Length; ++i)
        {
            if ( m_aoCurrentPaths[i] == oPathElement )
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Entry from a path element in the current set. The inequality check ends the spread: a
    /// waypoint already holding the new factor does nothing, so cycles in the graph terminate. The
    /// calling path is skipped because it already has the factor.
    /// </summary>
    public void ChangeSpeedFactor( float fNewSpeedFactor, PathElement oCallPathElement )
    {
        if ( m_fSpeedChangeFactor != fNewSpeedFactor && IsCurrentPath( oCallPathElement ) == true )
        {
            m_fSpeedChangeFactor						= fNewSpeedFactor;
            for ( int i = 0; i < m_aoCurrentPaths.Length ; ++i )
            {
                if ( m_aoCurrentPaths[i] != oCallPathElement)
                {
                    m_aoCurrentPaths[i].SetSpeedChangeFactor( m_fSpeedChangeFactor );
                }
            }

            for (int i = 0; i < m_aoNextWayPoints.Length; ++i)
            {
                m_aoNextWayPoints[i].ChangeSpeedFactor( fNewSpeedFactor, this );
            }
        }
    }

    /// <summary>
    /// Same spread, started by a neighbour in the current direction: every current path gets the
    /// factor, and so does every neighbour except the caller.
    /// </summary>
    private void ChangeSpeedFactor( float fNewSpeedFactor, WayPoint oCallWayPoint )
    {
        if ( m_fSpeedChangeFactor != fNewSpeedFactor && IsNextWayPoint( oCallWayPoint ) == true )
        {
            m_fSpeedChangeFactor						  = fNewSpeedFactor;
            for ( int i = 0; i < m_aoCurrentPaths.Length ; ++i )
            {
                m_aoCurrentPaths[i].SetSpeedChangeFactor( m_fSpeedChangeFactor );
            }

            for (int i = 0; i < m_aoNextWayPoints.Length ; ++i)
            {
                if ( m_aoNextWayPoints[i] != oCallWayPoint )
                {
                    m_aoNextWayPoints[i].ChangeSpeedFactor( fNewSpeedFactor, this );
                }
            }
        }
    }

    /// <summary>
    /// Passes this waypoint to StopAndReset, unlike ResetPathsFromCore.
    /// </summary>
    private void ResetPaths()
    {
        for (int i = 0; i < m_aoPossiblePaths_UP.Length; ++i)
        {
            m_aoPossiblePaths_UP[i].StopAndReset( this );
        }

        for (int i = 0; i < m_aoPossiblePaths_RIGHT.Length; ++i)
        {
            m_aoPossiblePaths_RIGHT[i].StopAndReset( this );
        }

        for (int i = 0; i < m_aoPossiblePaths_DOWN.Length; ++i)
        {
            m_aoPossiblePaths_DOWN[i].StopAndReset( this );
        }

        for (int i = 0; i < m_aoPossiblePaths_LEFT.Length; ++i)
        {
            m_aoPossiblePaths_LEFT[i].StopAndReset( this );
        }
    }

    private void ResetPathsFromCore()
    {
        for (int i = 0; i < m_aoPossiblePaths_UP.Length; ++i)
        {
            m_aoPossiblePaths_UP[i].StopAndReset();
        }

        for (int i = 0; i < m_aoPossiblePaths_RIGHT.Length; ++i)
        {
            m_aoPossiblePaths_RIGHT[i].StopAndReset();
        }

        for (int i = 0; i < m_aoPossiblePaths_DOWN.Length; ++i)
        {
            m_aoPossiblePaths_DOWN[i].StopAndReset();
        }

        for (int i = 0; i < m_aoPossiblePaths_LEFT.Length; ++i)
        {
            m_aoPossiblePaths_LEFT[i].StopAndReset();
        }
    }

    /// <summary>
    /// Only the current direction's paths; Rotate calls it before switching direction.
    /// </summary>
    private void ResetCurrentPath()
    {
        for (int i = 0; i < m_aoCurrentPaths.Length; ++i)
        {
            m_aoCurrentPaths[i].StopAndReset( this );
        }
    }

    /// <summary>
    /// Skips null entries and neighbours that did not accept flow; with bAvoidSource true the
    /// source waypoint is spared as well.
    /// </summary>
    private void StopCurrentWayPoints( bool bAvoidSource = false )
    {
        for (int i = 0; i < m_aoNextWayPoints.Length; ++i)
        {
            if ( m_aoNextWayPoints[i] != null && m_abNextWaypointSendingFlow[i] == true )
            {
                if ( bAvoidSource == false || m_aoNextWayPoints[i] != m_oSourceWaypoint )
                {
                    m_aoNextWayPoints[i].Stop( this );
                }
            }
        }
    }

    #region Properties
    /// <summary>
    /// What a neighbour receives from this waypoint; CheckEnterPaths reads it when resuming after a
    /// turn.
    /// </summary>
    public float ExitSpeed
    {
        get
        {
            return m_fEntryExecutionSpeed * m_fSpeedFactor;
        }
    }

    public float SpeedChangeFactor
    {
        get
        {
            return m_fSpeedChangeFactor;
        }
    }

    public bool IsExecuting
    {
        get
        {
            return m_bExecuting;
        }
    }

    public bool IsRotating
    {
        get
        {
            return m_bRotating;
        }
    }
    #endregion
}
