/*
 * Marks a point in the scene with a link to the next target, enter and exit animations and speeds,
 * and shows a "Target" icon in the editor scene view.
 */
using UnityEngine;

public class Target : MonoBehaviour {

    public bool IsMainTarget = false;
    public int nr = 0;
    public Transform nextTarget;

    public PlayerAnimationHandler.PlayerAnimations EnterAnimation = PlayerAnimationHandler.PlayerAnimations.none;
    public PlayerAnimationHandler.PlayerAnimations ExitAnimation = PlayerAnimationHandler.PlayerAnimations.none;

    public float speed = 1f;
    public float rotationSpeed = 100f;

    void OnDrawGizmos()
    {
        Gizmos.DrawIcon(transform.position, "Target");
    }
}
