/*
 * Respawns the character at the arrival point only when it is farther away than
 * m_fDistanceThreshold, then finishes on the next fixed-update step.
 */
using UnityEngine;

public class CharSafetyTeleportAction : BaseCinematicAction {

    [SerializeField]private Transform m_trArrivalPoint;
    
    [SerializeField]private float m_fDistanceThreshold = 1f;
    
    protected override void CinematicActionStarted() {

        // With a threshold of 1, a distance of 1.5 teleports the character and a distance of 0.5
        // leaves it in place.
        if( Vector3.Distance( m_oTrampController.transform.position , m_trArrivalPoint.position ) > m_fDistanceThreshold ) {
            m_oTrampController.RespawnAtPosition( m_trArrivalPoint.position );
        }
        
        StartCoroutine(CinematicActionFinishedNextFrame());
    }


}
