/*
 * Deactivates the animated view's object when the animator leaves the state this behaviour is
 * attached to.
 */
using UnityEngine;

/// <summary>
/// 界面关闭动画结束后隐藏界面
/// </summary>
public class ViewOutBehaviour : StateMachineBehaviour
{
    public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
    {
        animator.gameObject.SetActive(false);
    }
}
