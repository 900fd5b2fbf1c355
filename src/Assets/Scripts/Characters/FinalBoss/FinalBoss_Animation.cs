/*
 * Forwards the final boss's events to its Animator so animations track the boss's phase, idle, eye
 * damage, boot and death. Parameter and state names are hashed once into static fields, so each
 * call passes an int instead of hashing a string. The animation component subscribes to the boss's
 * events in OnEnable and unsubscribes in OnDisable. Awake lists which hashes are used as bools and
 * triggers in arrays inherited from BaseAnimation.
 */
using UnityEngine;

public class FinalBoss_AnimParam
{
	public static int Idle = Animator.StringToHash("Idle");
	public static int FinalFightPhase = Animator.StringToHash("FinalFightPhase");
	public static int DamageFirstEye = Animator.StringToHash("DamageFirstEye");
	public static int DamageSecondEye = Animator.StringToHash("DamageSecondEye");
	public static int Dead = Animator.StringToHash("Dead");
	public static int DoorOpen = Animator.StringToHash("DoorOpen");
	public static int Activation = Animator.StringToHash("Activation");
}

public class FinalBoss_AnimState
{
	public static int Boot = Animator.StringToHash("Base.Boot");
	public static int Idle1 = Animator.StringToHash("Base.Idle.FinalBoss_idle1");
}


public class FinalBoss_Animation : BaseAnimation
{
	[SerializeField] private FinalBoss m_oFinalBoss			= null;

	protected override void Awake()
	{
		base.Awake ();

		// Only Idle is listed as a bool and only these four hashes as triggers; FinalFightPhase is
		// driven through SetInt instead.
		m_aiBools = new int[] { FinalBoss_AnimParam.Idle };
		m_aiTriggers = new int[] { FinalBoss_AnimParam.DamageFirstEye, FinalBoss_AnimParam.DamageSecondEye, FinalBoss_AnimParam.DoorOpen, FinalBoss_AnimParam.Dead };
	}

	protected override void OnEnable ()
	{
		base.OnEnable ();

		// Unsubscribing in OnDisable mirrors this, so re-enabling the object does not add a second
		// handler for each event.
		m_oFinalBoss.OnFinalFightPhaseChanged 	+= FinalFightPhaseChanged;
		m_oFinalBoss.OnIdleEnter				+= Idle;
		m_oFinalBoss.OnDamageEyeEnter			+= DamageEye;
		m_oFinalBoss.OnBootEnter 				+= Boot;
		m_oFinalBoss.OnDeadBoss					+= DeadBoss;
	}

	protected override void OnDisable ()
	{
		base.OnDisable ();

		m_oFinalBoss.OnFinalFightPhaseChanged 	-= FinalFightPhaseChanged;
		m_oFinalBoss.OnIdleEnter				-= Idle;
		m_oFinalBoss.OnDamageEyeEnter			-= DamageEye;
		m_oFinalBoss.OnBootEnter				-= Boot;
		m_oFinalBoss.OnDeadBoss					-= DeadBoss;
	}

	private void FinalFightPhaseChanged( EFinalFightPhase eFinalFightPhase )
	{
		SetInt (FinalBoss_AnimParam.FinalFightPhase, (int)eFinalFightPhase);
	}

	public void Idle()
	{
		// The boss can suppress this event, so entering its idle state does not always set the
		// Idle bool.
		if (!m_oFinalBoss.IgnoreIdleEventForAnimation) {
			SetBool (FinalBoss_AnimParam.Idle, true);
		}
	}

	public void OpenDoor()
	{
		SetTrigger(FinalBoss_AnimParam.DoorOpen, true);
	}

	private void DeadBoss()
	{
		SetTrigger (FinalBoss_AnimParam.Dead, false);
	}

	private void Boot()
	{
		// The check stops a repeated boot event from restarting the Boot state from time 0 while
		// it is already playing.
		if (!IsInAnimState(FinalBoss_AnimState.Boot)) {
			ForceState (FinalBoss_AnimState.Boot, 0.0f);
		}
	}

	private void DamageEye()
	{
		// Exactly one shot eye fires DamageFirstEye and both fire DamageSecondEye; if neither eye
		// is shot, no trigger is set.
		if ( ( m_oFinalBoss.IsLeftEyeShot == true && m_oFinalBoss.IsRightEyeShot == false ) || 
		     ( m_oFinalBoss.IsLeftEyeShot == false && m_oFinalBoss.IsRightEyeShot == true ) ) 
		{
			SetTrigger( FinalBoss_AnimParam.DamageFirstEye, false);
		} 
		else if ( m_oFinalBoss.IsLeftEyeShot == true && m_oFinalBoss.IsRightEyeShot == true ) 
		{
			SetTrigger( FinalBoss_AnimParam.DamageSecondEye, false);
		}
	}
}
