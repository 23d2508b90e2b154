/*
 * Plays the MasterAudio sound named in the inspector each time a Player-tagged collider enters
 * this trigger.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class TriggerSound : MonoBehaviour {
    [SerializeField] string soundOnTrigger;
    private void OnTriggerEnter (Collider other) {
        if (other.CompareTag ("Player")) {
            MasterAudio.PlaySoundAndForget (soundOnTrigger);
        }
    }
}
