/*
 * Only RandomIdle acts; the other handlers are empty. RandomIdle forwards to the idle state's
 * RandomIdle, ignoring ID 99 and any call within 0.1 s of real time after the previous one.
 */
using UnityEngine;
using LantaRa;

public class TrampAnimationEvents : MonoBehaviour
{
    [SerializeField]
    private PRIRALIX.CharStateTrampIdle m_oTrampIdle;

    private const int mk_iSideIdleID = 99;
    private float m_fLastIdleTime;
    
    private void ClimbAnimFinished()
    {
    }

    private void ExitLadderCinematicFinished()
    {
    }
        
    private void OnLadderCinematicFinished()
    {
    }

    private void PowerAcquisitionFinished()
    {
    }

    private void FromJumpToLadderAnimationFinished()
    {
    }

    private void ClimbFromSwimFinished()
    {
    }

    private void RandomIdle(int iAnim)
    {
        // A stored time of 0 means no idle has run yet. Example: calls at 5.00 s and 5.05 s run
        // only the first. Real time ignores time scale.
        if((m_fLastIdleTime != 0.0f && Time.realtimeSinceStartup - m_fLastIdleTime < 0.1f) || iAnim == mk_iSideIdleID)
            return;

        m_fLastIdleTime = Time.realtimeSinceStartup;

        if (m_oTrampIdle != null)
        {
            m_oTrampIdle.RandomIdle();
        }
    }
}
