/*
 * Launches two toasts when the player enters the trigger. The coroutine makes them dynamic, gives
 * each an upward impulse and a small spin, waits until both are falling, then moves them to the
 * Default layer. OnDisable returns them to kinematic on the IgnoreCollision layer, the state the
 * next launch starts from.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class RoomToaster : MonoBehaviour {
    [SerializeField] private Rigidbody firstToast;
    [SerializeField] private Rigidbody secondToast;

    private void OnTriggerEnter (Collider other) {
        if (other.CompareTag ("Player")) {
            // Each entry starts a new coroutine, even while a launch is in progress.
            StartCoroutine (TriggerToasts ());
        }
    }

    private IEnumerator TriggerToasts () {
        firstToast.isKinematic = false;
        secondToast.isKinematic = false;
        // An impulse of 5 on Y changes each toast's velocity by 5 divided by its mass.
        firstToast.AddForce (new Vector3 (0, 5, 0), ForceMode.Impulse);
        secondToast.AddForce (new Vector3 (0, 5, 0), ForceMode.Impulse);
        firstToast.AddTorque (new Vector3 (-0.01f, 0, 0), ForceMode.Impulse);
        secondToast.AddTorque (new Vector3 (-0.01f, 0, 0), ForceMode.Impulse);
        // The toasts collide again only once both are falling.
        yield return new WaitUntil (() => firstToast.velocity.y < 0 && secondToast.velocity.y < 0);
        firstToast.gameObject.layer = LayerMask.NameToLayer ("Default");
        secondToast.gameObject.layer = LayerMask.NameToLayer ("Default");

    }
    private void OnDisable () {
        firstToast.isKinematic = true;
        secondToast.isKinematic = true;
        firstToast.gameObject.layer = LayerMask.NameToLayer ("IgnoreCollision");
        secondToast.gameObject.layer = LayerMask.NameToLayer ("IgnoreCollision");

    }
}
