/*
 * Fires the boss's Activation trigger and plays the rocks Animation m_fDelayFinalBossRocksAnimTime
 * seconds later, finishing on the next fixed-update step without waiting. Pause stops both the
 * delay timer and the Animation component, and unpause resumes them.
 */
using UnityEngine;

public class FinalBossActivationTriggerAnimAction : BaseCinematicAction {
	[SerializeField]private FinalBoss_Animation m_oFinalBoss_Animation;
	[SerializeField]private Animation m_oFinalBossRocksAnim;
	[SerializeField]private float m_fDelayFinalBossRocksAnimTime = 2.29f;

	private Timer m_oTimer;

	protected override void Awake(){
		base.Awake();
		m_oTimer = gameObject.AddComponent<Timer>();
	}

	protected override void CinematicActionStarted(){
		m_oFinalBoss_Animation.SetTrigger(FinalBoss_AnimParam.Activation, true);
		m_oTimer.Start(m_fDelayFinalBossRocksAnimTime, PlayAnim);
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
	
	private void PlayAnim(){
		m_oFinalBossRocksAnim.Play();
	}
	
	public override void OnPause(){
		m_oTimer.Pause();
		m_oFinalBossRocksAnim.enabled = false;
	}
	
	public override void OnUnPause(){
		m_oTimer.UnPause();
		m_oFinalBossRocksAnim.enabled = true;
	}
}
