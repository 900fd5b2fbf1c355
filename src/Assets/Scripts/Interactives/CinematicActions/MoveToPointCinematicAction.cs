/*
 * Walks the character to the point with z forced to 0, and finishes once CharMoveOnAxe reports
 * that the move has ended.
 */
using UnityEngine;

public class MoveToPointCinematicAction : BaseCinematicAction {
	[SerializeField]private GameObject m_oPoint;

	protected override void CinematicActionStarted(){
		Vector3 v3Point = m_oPoint.transform.position;
		v3Point.z = 0;
		m_oTrampController.GetComponent<PRIRALIX.CharMoveOnAxe>().OnFinishMoving += MoveToPointFinished;
		m_oTrampController.GoToPoint(v3Point);
	}
	
	/// <summary>
	/// Unsubscribes first, so later moves of the character do not finish this step again.
	/// </summary>
	private void MoveToPointFinished(){
		m_oTrampController.GetComponent<PRIRALIX.CharMoveOnAxe>().OnFinishMoving -= MoveToPointFinished;
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
}
