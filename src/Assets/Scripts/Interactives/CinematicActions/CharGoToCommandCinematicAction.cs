/*
 * Sends the character toward a point: the Transform's position when one is assigned, or else the
 * fixed vector. It finishes after a 0.1 s pausable Timer and does not wait for the walk to end.
 */
using UnityEngine;

public class CharGoToCommandCinematicAction : BaseCinematicAction {
	[SerializeField]private Transform m_oPointToReach;
	[SerializeField]private Vector3 m_vPointToReach;

	private Timer m_oTimer;

	protected override void Awake(){
		base.Awake();
		m_oTimer = gameObject.AddComponent<Timer>();
	}

	protected override void CinematicActionStarted(){
		if(m_oPointToReach != null){
			m_oTrampController.GoToPoint(m_oPointToReach.position);
		}else{
			m_oTrampController.GoToPoint(m_vPointToReach);
		}
		
		m_oTimer.Start(0.1f, CinematicActionFinished);
	}
	
	public override void OnPause(){
		m_oTimer.Pause();
	}
	
	public override void OnUnPause(){
		m_oTimer.UnPause();
	}
}
