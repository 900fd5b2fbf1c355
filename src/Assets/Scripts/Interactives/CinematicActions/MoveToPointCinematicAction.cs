using UnityEngine;

public class MoveToPointCinematicAction : BaseCinematicAction {
	[SerializeField]private GameObject m_oPoint;

	protected override void CinematicActionStarted(){
		Vector3 v3Point = m_oPoint.transform.position;
		v3Point.z = 0;
	}
	
	private void MoveToPointFinished(){
		CinematicActionFinished();
	}
}
