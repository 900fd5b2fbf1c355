/*
 * Fires the final boss's DoorOpen animator trigger and finishes on the next fixed-update step.
 */
using UnityEngine;

public class FinalBossDoorOpenTriggerAnimAction : BaseCinematicAction {
	[SerializeField]private FinalBoss_Animation m_oFinalBoss_Animation;
	
	protected override void CinematicActionStarted(){
		m_oFinalBoss_Animation.SetTrigger(FinalBoss_AnimParam.DoorOpen, true);
		StartCoroutine(CinematicActionFinishedNextFrame());
	}
}
