/*
 * Rolls a skateboard along X toward a destination when the player enters its trigger, and carries
 * the bottle by parenting it while it is inside. The tween runs once per enable. Later entries
 * only re-parent the bottle and replay the rolling sound. OnDisable kills the tween and allows a
 * new run.
 */
using UnityEngine;
using DarkTonic.MasterAudio;
using DG.Tweening;

public class SkateboardMover : MonoBehaviour {
    [SerializeField] private Transform thisTransform = null;
	[SerializeField] private Transform destination;
	[SerializeField] private float duration;

	bool moving = false;
	float startTime;
	Vector3 startPosition;
	Vector3 currentPosition;
	Tween tweener;

	private void Awake () {
		startPosition = thisTransform.position;
	}

	private void OnTriggerEnter (Collider other) {
		if (other.CompareTag ("Player")) {
			if (!moving) {
				startTime = Time.time;
				moving = true;
				currentPosition = thisTransform.position;
				// Only X is tweened, from its current value to the destination's X read at start.
				// The setter writes back the transform's current Y and Z unchanged.
				tweener = DOTween.To (() => thisTransform.position.x, a => {
						Vector3 p = thisTransform.position;
						p.x = a;
						thisTransform.position = p;
					}, destination.position.x, duration)
					.SetEase (Ease.InOutSine)
					.OnComplete (() => {
						MasterAudio.StopAllOfSound ("skateboard_rolling");
					});
			}
			BottleControl.Instance.transform.parent = thisTransform;
			MasterAudio.PlaySoundAndForget ("skateboard_rolling");
		}
	}

	private void OnDisable () {
		tweener.Kill ();
		moving = false;
	}

	private void OnTriggerExit (Collider other) {
		if (other.CompareTag ("Player")) {
			BottleControl.Instance.transform.parent = null;
		}
	}
}
