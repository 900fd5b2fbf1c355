/*
 * Activates the final boss with false and schedules its Idle call two seconds later on a Timer.
 * The step itself finishes on the next fixed-update step, without waiting for that call.
 */
using UnityEngine;

public class FinalBossActivateAction : BaseCinematicAction {
	private const float m_fTime = 2.0f;
	[SerializeField]private FinalBoss m_oFinalBoss;

	private Timer m_oTimer;

	protected override void Awake(){
		base.Awake();
		m_oTimer = gameObject.AddComponent<Timer>();
	}

	protected override void CinematicActionStarted(){
		m_oFinalBoss.ActivateFinalBoss(false);
		m_oTimer.Start(m_fTime, m_oFinalBoss.Idle);
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
}
