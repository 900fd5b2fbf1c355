/*
 * Makes the character jump in the configured direction from its current position. It finishes
 * after a 0.1 s pausable Timer, not when the jump lands.
 */
using UnityEngine;

using PRIRALIX;

public class CharJumpCommandCinematicAction : BaseCinematicAction {
	[SerializeField]private FSMCharController.JumpDirection m_eJumpDireciton;
	
	private Timer m_oTimer;
	
	protected override void Awake(){
		base.Awake();
		m_oTimer = gameObject.AddComponent<Timer>();
	}

	protected override void CinematicActionStarted(){
		m_oTrampController.JumpToDirection(m_eJumpDireciton, m_oTrampController.transform.position);
		m_oTimer.Start(0.1f, CinematicActionFinished);
	}
	
	public override void OnPause(){
		m_oTimer.Pause();
	}
	
	public override void OnUnPause(){
		m_oTimer.UnPause();
	}
}
