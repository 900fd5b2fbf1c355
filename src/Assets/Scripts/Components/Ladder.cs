/*
 * Describes a ladder for the character. It holds its bounds, entry snap points at the bottom and
 * at the upper left and right, top, bottom and middle reference points, and an optional set of
 * step transforms. GetPointToReach picks the nearest allowed entry point and stores it, and the
 * IsStairsIn properties report that stored choice, so they reflect the latest call. Step queries
 * find the step nearest a position and move to neighbouring steps in hierarchy order.
 */
using System;
using UnityEngine;

public class Ladder : BaseComponent
{
    #region PUBLIC_VAR

    #endregion

    #region PRIVATE_VAR

    public enum eLadderType
    {
        ROCK,
        ROPE,
        WOOD
    }

    [SerializeField]
    private GameObject m_oSnapPointUpLeft;
    [SerializeField]
    private GameObject m_oSnapPointUpRigth;
    [SerializeField]
    private GameObject m_oTopMovePoint;
    [SerializeField]
    private GameObject m_oMiddlePoint;
    [SerializeField]
    private GameObject m_oBottomMovePoint;
    [SerializeField]
    private Transform m_oSteps;
    [SerializeField]
    private bool m_bNoExitLeft;
    [SerializeField]
    private bool m_bNoExitRight;
    [SerializeField]
    private eLadderType m_eLadderType;

    /// <summary>
    /// Filled from GetComponentsInChildren, which includes m_oSteps itself, so the nearest-step
    /// search skips that root entry.
    /// </summary>
    private Transform[] m_aoStepsSnapPoints;
    /// <summary>
    /// The entry point last chosen by GetPointToReach.
    /// </summary>
    private GameObject m_oSnapPoint;
    private Collider m_oLadderCollider;

    private bool m_bLadderSelected;

    #endregion

    protected override void Awake()
    {
        base.Awake();
        m_oLadderCollider = gameObject.GetComponent<Collider>();
        if (m_oSteps != null)
        {
            m_aoStepsSnapPoints = m_oSteps.GetComponentsInChildren<Transform>();
        }
    }

    /// <summary>
    /// These empty overrides replace the base methods without calling them, so the base enable and
    /// disable logic does not run for ladders.
    /// </summary>
    protected override void OnEnable()
    {
    }

    protected override void OnDisable()
    {
    }

    public bool IsPointInLadder( Vector3 v3Point )
    {
        return m_oLadderCollider.bounds.Contains( v3Point );
    }

    /// <summary>
    /// Starts from the bottom point and replaces it with an upper point only when that exit is
    /// allowed, assigned and strictly closer. The right point is checked last, so on an equal
    /// distance the earlier choice stays. Example: bottom 4 away, up-left 2 and up-right 3 gives
    /// up-left with bEnterFromUp true.
    /// </summary>
    public Vector3 GetPointToReach( Vector3 vCharPosition, out bool bEnterFromUp )
    {
        m_oSnapPoint = m_oBottomMovePoint;
        bEnterFromUp = false;

        if ( m_bNoExitLeft == false && m_oSnapPointUpLeft != null )
        {
            // The null check lets any allowed upper point replace an unassigned bottom point.
            if ( m_oSnapPoint == null || Vector3.Distance( vCharPosition, m_oSnapPointUpLeft.transform.position ) < Vector3.Distance( vCharPosition, m_oSnapPoint.transform.position ) )
            {
                m_oSnapPoint = m_oSnapPointUpLeft;
                bEnterFromUp = true;
            }
        }

        if ( m_bNoExitRight == false && m_oSnapPointUpRigth != null )
        {
            if ( m_oSnapPoint == null || Vector3.Distance( vCharPosition, m_oSnapPointUpRigth.transform.position ) < Vector3.Distance( vCharPosition, m_oSnapPoint.transform.position ) )
            {
                m_oSnapPoint = m_oSnapPointUpRigth;
                bEnterFromUp = true;
            }
        }

        return m_oSnapPoint.transform.position;
    }

    public Vector3 TopPoint
    {
        get { return m_oTopMovePoint.transform.position; }
    }

    public Vector3 BottomPoint
    {
        get
        {
            return m_oBottomMovePoint.transform.position;
        }
    }

    /// <summary>
    /// Returns the index of the step nearest the position, or -1 when there are no steps.
    /// </summary>
    private int GetNearestStepSnapPointIndex( Vector3 vPosition )
    {
        if ( m_aoStepsSnapPoints != null && m_aoStepsSnapPoints.Length > 0 )
        {
            // The query takes the steps root's X and Z, so distance is measured from a point on
            // the root's vertical line at the given height.
            vPosition.x = m_oSteps.position.x;
            vPosition.z = m_oSteps.position.z;

            int index = -1;
            float fMinDist = float.MaxValue;
            for ( int i = 0; i < m_aoStepsSnapPoints.Length; ++i )
            {
                if ( m_aoStepsSnapPoints[ i ] != m_oSteps )
                {
                    if ( fMinDist > Vector3.Distance( vPosition, m_aoStepsSnapPoints[ i ].position ) )
                    {
                        fMinDist = Vector3.Distance( vPosition, m_aoStepsSnapPoints[ i ].position );
                        index = i;
                    }
                }
            }
            return index;
        }
        return -1;
    }

    public Vector3 GetNearestStepSnapPoint( Vector3 vPosition )
    {
        int index = GetNearestStepSnapPointIndex( vPosition );
        if ( index != -1 )
        {
            return m_aoStepsSnapPoints[ index ].position;
        }

        return vPosition;
    }

    public Vector3 GetNextStepStapPointUp( Vector3 vPosition )
    {
        int index = GetNearestStepSnapPointIndex( vPosition );
        // Moves one entry forward in hierarchy order. At the last entry, or with no steps, the
        // input position comes back unchanged.
        if ( index != -1 && index < m_aoStepsSnapPoints.Length - 1 )
        {
            return m_aoStepsSnapPoints[ index + 1 ].position;
        }

        return vPosition;
    }

    public Vector3 GetPrevStepStapPointDown( Vector3 vPosition )
    {
        int index = GetNearestStepSnapPointIndex( vPosition );
        // Moves one entry back. At index 0, or with no steps, the input position comes back
        // unchanged.
        if ( index != -1 && index > 0 )
        {
            return m_aoStepsSnapPoints[ index - 1 ].position;
        }

        return vPosition;
    }

    /// <summary>
    /// Returns the step position with the greatest Y, or Vector3.zero when there are no steps.
    /// </summary>
    public Vector3 GetHighestStep()
    {
        if ( m_aoStepsSnapPoints != null && m_aoStepsSnapPoints.Length > 0 )
        {
            Vector3 vHighestStep = m_aoStepsSnapPoints[ 0 ].position;
            for ( int i = 1; i < m_aoStepsSnapPoints.Length; ++i )
            {
                if ( m_aoStepsSnapPoints[ i ] != m_oSteps )
                {
                    if ( m_aoStepsSnapPoints[ i ].position.y > vHighestStep.y )
                    {
                        vHighestStep = m_aoStepsSnapPoints[ i ].position;
                    }
                }
            }
            return vHighestStep;
        }

        return Vector3.zero;
    }

    public bool NeedLeftAnim
    {
        get
        {
            return false;
        }
    }

    public bool IsStairsInUpLeft
    {
        get
        {
            return m_oSnapPoint == m_oSnapPointUpLeft;
        }
    }

    public bool IsStairsInUpRight
    {
        get
        {
            return m_oSnapPoint == m_oSnapPointUpRigth;
        }
    }

    public bool IsStairsInDown
    {
        get
        {
            return m_oSnapPoint == m_oBottomMovePoint;
        }
    }

    public Vector3 SnapPointUpLeftPos
    {
        get
        {
            return m_oSnapPointUpLeft.transform.position;
        }
    }

    public Vector3 SnapPointUpRightPos
    {
        get
        {
            return m_oSnapPointUpRigth.transform.position;
        }
    }

    // determines from witch direction the character can reach the ladder ( up or down )
    public bool ReachLadderFromUp
    {
        get
        {
            return false;
        }

    }

    public float MiddlePoint
    {
        get
        {
            // Falls back to the ladder's own height when no middle point is set.
            return m_oMiddlePoint != null ? m_oMiddlePoint.transform.position.y : transform.position.y;
        }
    }

    public bool NoExitLeft
    {
        get
        {
            return m_bNoExitLeft;
        }
    }

    public bool NoExitRight
    {
        get
        {
            return m_bNoExitRight;
        }
    }

    public eLadderType LadderType
    {
        get
        {
            return m_eLadderType;
        }
    }
}
