/*
 * Invokes OnFadeOutFinished, if anything has subscribed, every time the animator enters the state
 * this behaviour sits on.
 */
using System;
using UnityEngine;

public class BootPuzzleCoreMachineState : StateMachineBehaviour
{
    public Action OnFadeOutFinished;

    override public void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        if(OnFadeOutFinished != null)
        {
            OnFadeOutFinished();
        }
    }
}
