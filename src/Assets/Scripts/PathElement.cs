/*
 * Animates one segment of a branching path by raising a material cut value from 0 to 1. The
 * segment can fill forward or backward. When it is full, it hands its exit speed to the neighbours
 * on the side it is heading toward: path elements first, otherwise a waypoint, otherwise the final
 * target. Resets and speed-factor changes travel the same way through the graph. A saved
 * FinalPuzzle value of 1 makes each fill finish in a single step.
 */
using LantaRa;
using UnityEngine;

public class PathElement : MonoBehaviour 
{

	#region Properties

    private const string mk_sFillValue = "_CutValue";
    private const string mk_sInvertValue = "_Invert";
    private const string m_ksFinalPuzzle = "FinalPuzzle";

    [SerializeField] PathElement[] m_aoNextPathElement;
    /// <summary>
    /// Parallel to m_aoNextPathElement: entry i gives the direction used to start next element i,
    /// so both arrays need the same length.
    /// </summary>
    [SerializeField] bool[] m_abNextPathForward;
    [SerializeField] PathElement[] m_aoPreviousPathElement;
    /// <summary>
    /// Parallel to m_aoPreviousPathElement, used the same way when filling backward.
    /// </summary>
    [SerializeField] bool[] m_abPreviousPathForward;
    [SerializeField] WayPoint m_oNextWayPoint;
    [SerializeField] WayPoint m_oPreviousWayPoint;
    [SerializeField] AnimationCurve m_oAnimationCurve;
    [SerializeField] PuzzleCore m_oPuzzleCore;
    [SerializeField] int m_iMaterialIndex;
    [SerializeField] bool m_bFinalPathForward;
    [SerializeField] bool m_bFinalPathBackward;
    [SerializeField] bool m_bDebug;
    [SerializeField] FinalPuzzleTarget m_oFinalTarget;

    Renderer m_oRenderer;

    /// <summary>
    /// Multiplier on the fill rate, set from upstream through SetSpeedChangeFactor and passed on
    /// downstream.
    /// </summary>
    float m_fSpeedChangeFactor = 1.0f;
    /// <summary>
    /// Fill progress from 0 to 1; exactly 1.0 marks the element as finished for IsFinished,
    /// StopAndReset and Execute.
    /// </summary>
    float m_fCurrentRatio = 0f;
    float m_fEntrySpeed = 1.0f;

    bool m_bExecuting = false;
    bool m_bGoingForward = true;

    #endregion

    #region Unity Methods

    void Awake()
    {
        m_oRenderer = gameObject.GetComponent<Renderer>();
    }

    void Update()
    {
        if (m_bExecuting)
        {
            Compute();
        }
    }
    #endregion

    private void PathElementFilled()
    {
        // Only the first non-empty target on the current side is used: neighbouring elements, then
        // the waypoint, then the final target.
        if (m_bGoingForward)
        {
            if (m_aoNextPathElement.Length > 0)
            {
                for (int iPathElement = 0; iPathElement < m_aoNextPathElement.Length; ++iPathElement)
                {
                    // Each neighbour starts at this element's exit rate, meaning the entry speed
                    // times the curve at the final ratio (1.0).
                    m_aoNextPathElement[iPathElement].Execute(m_fEntrySpeed * m_oAnimationCurve.Evaluate(m_fCurrentRatio), m_abNextPathForward[iPathElement]);
                }
            }
            else if (m_oNextWayPoint != null)
            {
               
                m_oNextWayPoint.Execute(m_fEntrySpeed * m_oAnimationCurve.Evaluate(m_fCurrentRatio), this);
            }
            else if (m_bFinalPathForward)
            {
                // PathFinished is reported only when the target was inactive, so a second path
                // reaching the same target does not report twice.
                if(!m_oFinalTarget.IsActive)
                {
                    m_oPuzzleCore.PathFinished();
                }
                m_oFinalTarget.Activate();
            }
        }
        else
        {
            if (m_aoPreviousPathElement.Length > 0)
            {
                for (int iPathElement = 0; iPathElement < m_aoPreviousPathElement.Length; ++iPathElement)
                {
                    m_aoPreviousPathElement[iPathElement].Execute(m_fEntrySpeed * m_oAnimationCurve.Evaluate(m_fCurrentRatio), m_abPreviousPathForward[iPathElement]);
                }
            }
            else if (m_oPreviousWayPoint != null)
            {
                m_oPreviousWayPoint.Execute(m_fEntrySpeed * m_oAnimationCurve.Evaluate(m_fCurrentRatio), this);
            }
            else if (m_bFinalPathBackward)
            {
                if(!m_oFinalTarget.IsActive)
                {
                    m_oPuzzleCore.PathFinished();
                }
                m_oFinalTarget.Activate();
            }
        }
    }

    private void Compute()
    {
        // The rate is sampled from the curve at the current ratio. Example: entry speed 1, curve
        // 0.5, factor 1 and deltaTime 0.02 add 0.01 this frame.
        m_fCurrentRatio += m_fEntrySpeed * m_oAnimationCurve.Evaluate(m_fCurrentRatio) * m_fSpeedChangeFactor * Time.deltaTime;
        // A saved FinalPuzzle value of 1 completes the fill in the first step, whatever the rate.
        if (m_fCurrentRatio >= 1.0f || SaveLoad.GetInt(m_ksFinalPuzzle) == 1)
        {
            m_fCurrentRatio = 1.0f;
            m_bExecuting = false;
            PathElementFilled();
        }

        // Going backward, the cut value runs from 1 down to 0, so the fill is drawn from the other
        // end.
        m_oRenderer.materials[m_iMaterialIndex].SetFloat(mk_sFillValue, m_bGoingForward ? m_fCurrentRatio : 1.0f - m_fCurrentRatio);
    }

    /// <summary>
    /// Execute the path for the pool until it reaches the end.
    /// </summary>
    public void Execute(float fEntrySpeed, bool bForward)
    {
        // The && binds first: the call is ignored while running, or when the element is already
        // full and the final puzzle is not saved as done.
        if (m_bExecuting || SaveLoad.GetInt(m_ksFinalPuzzle, 0) == 0 && m_fCurrentRatio == 1.0f)
        {
            return;
        }

        m_bExecuting = true;
        m_fCurrentRatio = 0f;
        m_bGoingForward = bForward;
        m_fEntrySpeed = fEntrySpeed;

        // _Invert is set to 1 for backward fills, alongside the mirrored cut value.
        m_oRenderer.materials[m_iMaterialIndex].SetFloat(mk_sInvertValue, m_bGoingForward ? 0.0f : 1.0f);
        m_oRenderer.materials[m_iMaterialIndex].SetFloat(mk_sFillValue, m_bGoingForward ? m_fCurrentRatio : 1.0f - m_fCurrentRatio);

        // Pushes the current speed factor to the downstream neighbours before any of them start.
        PropagatesSpeedChange();

        if (SaveLoad.GetInt(m_ksFinalPuzzle) == 1)
        {
            // Runs one Compute step at once. Because that step completes, the fill chains through
            // the whole path within this call.
            Update();
        }
    }

    public void StopAndReset(PathElement oFromPathElement)
    {
        // A reset is honoured only from the element upstream in the current direction, so a
        // neighbour on the far side cannot clear this one.
        if (m_bExecuting || m_fCurrentRatio == 1.0f)
        {
            bool bHaveToStop = false;
            if (m_bGoingForward)
            {
                for (int iPreviousPathElement = 0; iPreviousPathElement < m_aoPreviousPathElement.Length && !bHaveToStop; ++iPreviousPathElement)
                {
                    if (oFromPathElement == m_aoPreviousPathElement[iPreviousPathElement])
                    {
                        bHaveToStop = true;
                    }
                }
            }
            else
            {
                for (int iNextPathElement = 0; iNextPathElement < m_aoNextPathElement.Length && !bHaveToStop; ++iNextPathElement)
                {
                    if (oFromPathElement == m_aoNextPathElement[iNextPathElement])
                    {
                        bHaveToStop = true;
                    }
                }
            }

            if(bHaveToStop)
            {
                InternalStopAndReset();
            }
        }
    }

    public void StopAndReset(WayPoint oFromWayPoint)
    {
        if (m_bExecuting || m_fCurrentRatio == 1.0f)
        {
            // Same rule for waypoints: when going forward, only the previous waypoint may reset
            // this element, and when going backward, only the next.
            if ((m_bGoingForward && oFromWayPoint == m_oPreviousWayPoint) || (!m_bGoingForward && oFromWayPoint == m_oNextWayPoint))
            {
                InternalStopAndReset();
            }
        }
    }

    public void StopAndReset()
    {
        InternalStopAndReset();
    }

    private void InternalStopAndReset()
    {
        m_bExecuting = false;
        m_fCurrentRatio = 0f;
        m_fSpeedChangeFactor = 1.0f;

        m_oRenderer.materials[m_iMaterialIndex].SetFloat(mk_sFillValue, m_bGoingForward ? m_fCurrentRatio : 1.0f - m_fCurrentRatio);
        
        // The final target stays visible once PuzzleCore reports the puzzle solved.
        if(m_oFinalTarget != null && !m_oPuzzleCore.IsPuzzleSolved)
        {
            m_oFinalTarget.Deactivate();            
        }


        // The reset cascades only downstream in the current direction; each neighbour applies its
        // own upstream check.
        if (m_bGoingForward)
        {
            for (int iPathElement = 0; iPathElement < m_aoNextPathElement.Length; ++iPathElement)
            {
                m_aoNextPathElement[iPathElement].StopAndReset(this);
            }
            if (m_oNextWayPoint != null)
            {
                m_oNextWayPoint.Stop();
            }
        }
        else
        {
            for (int iPathElement = 0; iPathElement < m_aoPreviousPathElement.Length; ++iPathElement)
            {
                m_aoPreviousPathElement[iPathElement].StopAndReset(this);
            }
            if (m_oPreviousWayPoint != null)
            {
                m_oPreviousWayPoint.Stop();
            }
        }
    }

    public void SetSpeedChangeFactor(float fNewSpeedChangeFactor)
    {
        // The equality check ends propagation when the same factor arrives again, so a loop in the
        // path graph does not recurse forever.
        if (m_fSpeedChangeFactor != fNewSpeedChangeFactor)
        {
            m_fSpeedChangeFactor = fNewSpeedChangeFactor;

            // Idle elements keep the factor but do not pass it on; Execute passes it on when they
            // next start.
            if (m_bExecuting || m_fCurrentRatio == 1.0f)
            {
                PropagatesSpeedChange();
            }
        }
    }

    private void PropagatesSpeedChange()
    {
        if (m_bGoingForward)
        {
            for (int iPathElement = 0; iPathElement < m_aoNextPathElement.Length; ++iPathElement)
            {
                m_aoNextPathElement[iPathElement].SetSpeedChangeFactor(m_fSpeedChangeFactor);
            }

            if (m_oNextWayPoint != null)
            {
            	m_oNextWayPoint.ChangeSpeedFactor(m_fSpeedChangeFactor, this);
            }
        }
        else
        {
            for (int iPathElement = 0; iPathElement < m_aoPreviousPathElement.Length; ++iPathElement)
            {
                m_aoPreviousPathElement[iPathElement].SetSpeedChangeFactor(m_fSpeedChangeFactor);
            }

            if (m_oPreviousWayPoint != null)
            {
                m_oPreviousWayPoint.ChangeSpeedFactor(m_fSpeedChangeFactor, this);
            }
        }
    }

    #region Accessors

    public float SpeedChangeFactor { get { return m_fSpeedChangeFactor; } }
    /// <summary>
    /// Entry speed times the curve value at 1.0, which matches the speed PathElementFilled hands to
    /// neighbours.
    /// </summary>
    public float ExitSpeed { get { return m_fEntrySpeed * m_oAnimationCurve.Evaluate(1.0f); } }
    public bool IsFinished { get { return (m_fCurrentRatio == 1.0f); } }
    public bool Executing { get { return m_bExecuting; } }

    #endregion
}
