/*
 * Switches the microwave mesh to the on material while a Player-tagged object touches it. It
 * switches back to the off material when contact ends or the component is disabled.
 */
using UnityEngine;
using UniRx;

public class RoomMicrowave : MonoBehaviour {
	[SerializeField] private MeshRenderer microwaveMesh;
	[SerializeField] private Material microwaveOffMat;
	[SerializeField] private Material microwaveOnMat;

	private void OnCollisionEnter (Collision collision) {
		if (collision.gameObject.CompareTag ("Player")) {
			// sharedMaterial swaps the asset reference without creating a per-renderer material
			// copy.
			microwaveMesh.sharedMaterial = microwaveOnMat;
		}
	}

	private void OnCollisionExit (Collision collision) {
		if (collision.gameObject.CompareTag ("Player")) {
			microwaveMesh.sharedMaterial = microwaveOffMat;
		}
	}

	private void OnDisable () {
		microwaveMesh.sharedMaterial = microwaveOffMat;
	}
}
