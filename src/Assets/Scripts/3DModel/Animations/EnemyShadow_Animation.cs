/*
 * Drives the shadow enemy's animator from EnemyShadow's state events. Awake lists the four trigger
 * ids. OnEnable and OnDisable attach and detach the handlers as a matched pair, and Update writes
 * the current facing direction every frame. Entering a turn, a hit or death fires the matching
 * trigger, and leaving a hit or death fires Walk.
 */
using UnityEngine;

public class EnemyShadow_Animation : BaseAnimation {
	[SerializeField]private BaseRotation m_oEnemyRotation;
	[SerializeField]private EnemyShadow m_oEnemyShadow;
	[SerializeField]private EnemyShadowHit m_oEnemyShadowHit;
	
	protected override void Awake(){
		base.Awake();
		
		m_aiTriggers = new int[]{
			EnemyShadow_AnimParam.Walk,
			EnemyShadow_AnimParam.Turn,
			EnemyShadow_AnimParam.Hit,
			EnemyShadow_AnimParam.Die
		};
	}
	
	protected override void OnEnable(){
		base.OnEnable();
		
		m_oEnemyShadow.OnTurnExit += ForcedAnim;
		m_oEnemyShadow.OnHitExit += Walk;
		m_oEnemyShadow.OnDeadExit += Walk;
		
		m_oEnemyShadow.OnTurnEnter += Turn;
		m_oEnemyShadow.OnHitEnter += Hit;
		m_oEnemyShadow.OnWillDead += Die;
	}
	
	protected override void OnDisable(){
		base.OnDisable();
		
		m_oEnemyShadow.OnTurnExit -= ForcedAnim;
		m_oEnemyShadow.OnHitExit -= Walk;
		m_oEnemyShadow.OnDeadExit -= Walk;

		m_oEnemyShadow.OnTurnEnter -= Turn;
		m_oEnemyShadow.OnHitEnter -= Hit;
		m_oEnemyShadow.OnWillDead -= Die;
	}

	protected override void Update(){
		SetFloat(EnemyShadow_AnimParam.Dir, m_oEnemyRotation.Direction);
	}

	/// <summary>
	/// Runs when a turn ends. It jumps straight to the Hit state if EnemyShadowHit still reports a
	/// hit, otherwise to Walk, and writes Dir first so the forced state starts with the current
	/// direction.
	/// </summary>
	private void ForcedAnim(){
		int iStateCode = m_oEnemyShadowHit.IsHit ? EnemyShadow_AnimState.Hit : EnemyShadow_AnimState.Walk;

		SetFloat(EnemyShadow_AnimParam.Dir, m_oEnemyRotation.Direction);
		ForceState(iStateCode, 0f);
	}
	
	private void CheckWalk(){
		SetTrigger(EnemyShadow_AnimParam.Walk, true);
	}
	
	private void Walk(){
		SetTrigger(EnemyShadow_AnimParam.Walk, true);
	}
	
	private void Die(){
		SetTrigger(EnemyShadow_AnimParam.Die, true);
	}

	private void Turn(){
		SetTrigger(EnemyShadow_AnimParam.Turn, true);
	}

	private void Hit(){
		SetTrigger(EnemyShadow_AnimParam.Hit, true);
	}
}
