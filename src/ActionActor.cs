/*
 * A state machine behaviour that hands each OnStateMove's AnimatorStateInfo to the p_onStateMove
 * delegate, when one is assigned.
 */
using UnityEngine;
using IxleVo;
using System;

public class ActionActor : StateMachineBehaviour
{
    public Action<AnimatorStateInfo> p_onStateMove;

    override public void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        base.OnStateMove(animator, stateInfo, layerIndex);
        if (p_onStateMove != null)
        {
            p_onStateMove(stateInfo);
        }
    }
}
