/*
 * Sets each animator bool named in a serialized list to false whenever the animator enters the
 * state that carries this behaviour.
 */
using UnityEngine;

public class AnimResetBool : StateMachineBehaviour
{
    [SerializeField]
    private string[] m_asBoolToReset;

    public override void OnStateEnter(Animator animator,
        AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateEnter(animator, stateInfo, layerIndex);

        for (int eBool = 0; eBool < m_asBoolToReset.Length; ++eBool)
        {
            animator.SetBool(m_asBoolToReset[eBool], false);
        }
    }
}
