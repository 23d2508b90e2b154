/*
 * Pushes the player's bottle toward world +X while it is in range of a fan. Entering the trigger
 * starts tracking the bottle and its parent Rigidbody. Each physics step then applies an
 * acceleration that fades linearly with the bottle's X offset from the fan. Enabling starts the
 * sound and wind particles, and disabling stops both.
 */
using DarkTonic.MasterAudio;
using UnityEngine;

public class DeskFanBlow : MonoBehaviour {
    private Transform trackingBottle = null;
    private Rigidbody bodyBottle;
    [SerializeField] private ParticleSystem windBlowParticles = null;
    [SerializeField] private float maxDistance = 2.0f;
    [SerializeField] private float blowPower = 10f;
    private void OnEnable () {
        // Fire-and-forget sound tied to this transform. OnDisable stops it through the transform,
        // so each enable starts it again.
        MasterAudio.PlaySound3DAtTransformAndForget ("ventilator", transform);
        windBlowParticles.Play ();
    }

    private void OnDisable () {
        // Skips stopping the sounds when no MasterAudio instance exists.
        if (null != MasterAudio.Instance) {
            MasterAudio.StopAllSoundsOfTransform (transform);
        }
        if (null != windBlowParticles) {
            windBlowParticles.Stop ();
        }
    }

    private void FixedUpdate () {
        if (trackingBottle != null) {
            // power is 1 at the fan's X and 0 at maxDistance to the right. For example, an offset
            // of 1 with maxDistance 2 gives 0.5, which is half of blowPower. A bottle to the left
            // of the fan gets a power above 1.
            float power = 1f - (trackingBottle.position.x - transform.position.x) / maxDistance;
            // Beyond maxDistance, tracking stops until the trigger is entered again.
            if (power < 0) {
                Debug.Log ("Lost tracking bottle for power " + power);
                trackingBottle = null;
            } else {
                bodyBottle.AddForce (Vector3.right * blowPower * power, ForceMode.Acceleration);
            }
        }
    }

    private void OnTriggerEnter (Collider other) {
        Debug.Log ("Enter tro trigger: " + other.name);
        if (other.gameObject.CompareTag ("Player")) {
            Debug.Log ("Fan catched player bottle...");
            trackingBottle = other.transform;
            bodyBottle = trackingBottle.GetComponentInParent<Rigidbody> ();
        }
    }

}
