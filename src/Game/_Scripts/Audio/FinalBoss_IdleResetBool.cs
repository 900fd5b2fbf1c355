/*
 * Animator state-machine behaviour that keeps the base reset behaviour and raises OnIdleEnterState
 * whenever its state machine is entered.
 */
using System;
using UnityEngine;

public class FinalBoss_IdleResetBool : AnimResetBool
{
    public Action OnIdleEnterState;

    public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);
    }

    public override void OnStateMachineEnter(Animator animator, int stateMachinePathHash)
    {
        base.OnStateMachineEnter(animator, stateMachinePathHash);

        if (OnIdleEnterState != null)
        {
            OnIdleEnterState();
        }
    }
}
