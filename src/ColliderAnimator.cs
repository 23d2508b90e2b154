/*
 * Passes collisions with Player-tagged objects to an Animator as triggers, one when contact starts
 * and one when it ends, and sends a third trigger when the component is disabled. The trigger
 * names are strings set in the inspector.
 */
using UnityEngine;

public class ColliderAnimator : MonoBehaviour {
    [SerializeField] private Animator animator = null;
    [SerializeField] private string animTrigOnCollide = "onCollide";
    [SerializeField] private string animTrigOnLeave = "onLeave";
    [SerializeField] private string animTrigOnDisable = "onDisable";

    private void OnCollisionEnter (Collision collision) {
        if (collision.gameObject.CompareTag ("Player")) {
            animator.SetTrigger (animTrigOnCollide);
        }
    }

    private void OnCollisionExit (Collision collision) {
        if (collision.gameObject.CompareTag ("Player")) {
            animator.SetTrigger (animTrigOnLeave);
        }
    }

    private void OnDisable () {
        animator.SetTrigger (animTrigOnDisable);
    }
}
