/*
 * On entering a Toaster-tagged trigger, resets the bottle's jumps and then kicks it.
 */
using UnityEngine;

public class ToasterKick : MonoBehaviour {
	[SerializeField] BottleControl bottle;

	private void OnTriggerEnter (Collider other) {
		if (other.CompareTag ("Toaster")) {
			bottle.ResetJumps ();
			bottle.Kick ();
		}
	}
}
