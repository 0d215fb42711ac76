/*
 * Plays player animator states by enum name, so each AnimationState member must exactly match a
 * state name in the Animator. Every call restarts the state from time zero on the first layer that
 * holds it. Entering the ledge-climb state starts a timer that, after the clip's length, ends the
 * ledge grab and then calls TeleportPlayerAfterClimb.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(PlayerMovement))]
public class PlayerAnimator : MonoBehaviour
{
    public enum AnimationState
    {
        Player_idle,
        Player_run,
        Player_walk,
        Player_jump,
        Player_fall,
        Player_ledgeIdle,
        Player_ledgeClimb,
        Player_dash
    }
    [SerializeField] private Animator animator;

    private PlayerMovement playerMovement;

    private void Awake()
    {
        playerMovement = GetComponent<PlayerMovement>();
    }

    public void ChangeAnimationState(AnimationState newState)
    {
        animator.Play(newState.ToString(), -1, 0f);

        switch (newState)
        {
            default:
                break;
            case AnimationState.Player_idle:
                break;
            case AnimationState.Player_run:
                break;
            case AnimationState.Player_walk:
                break;
            case AnimationState.Player_jump:
                break;
            case AnimationState.Player_fall:
                break;
            case AnimationState.Player_ledgeIdle:
                break;
            case AnimationState.Player_ledgeClimb:
                StopCoroutine("LedgeClimb_Completed");
                StartCoroutine("LedgeClimb_Completed");
                break;
            case AnimationState.Player_dash:
                break;
        }
    }

    private IEnumerator LedgeClimb_Completed()
    {
        // Waiting for the end of the frame lets the Animator enter the new state, so the length
        // read next belongs to the climb clip rather than the previous one.
        yield return new WaitForEndOfFrame();
        float animationDuration = animator.GetCurrentAnimatorStateInfo(0).length;
        yield return new WaitForSeconds(animationDuration);
        playerMovement.EndGrabLedge();
        playerMovement.TeleportPlayerAfterClimb();
    }
}
