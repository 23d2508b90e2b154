/*
 * Plays the particle effect only while the BottleControl singleton reports the bottle in the air,
 * checked every frame.
 */
using UnityEngine;

public class PremiumBottle : MonoBehaviour {
	[SerializeField] private ParticleSystem particles;

	private void Update () {
		if (BottleControl.Instance.IsInAir && !particles.isPlaying) {
			particles.Play ();
		} else if (!BottleControl.Instance.IsInAir && particles.isPlaying) {
			particles.Stop ();
		}
	}
}
