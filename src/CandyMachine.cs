/*
 * Starts a particle emitter on any collision and, through a UniRx timer, stops it timeToTurnOn
 * milliseconds later.
 */
using UnityEngine;
using UniRx;
using System;

public class CandyMachine : MonoBehaviour {
	[SerializeField] private ParticleSystem emitter = null;
	[SerializeField] private int timeToTurnOn = 5000;

	private void OnCollisionEnter (Collision collision) {
		Debug.Log ("Candy collider....");
		emitter.Play ();
		Observable.Timer (TimeSpan.FromMilliseconds (timeToTurnOn))
			.Subscribe (a => {
				// Skips the stop if the emitter was destroyed before the timer fired.
				if (null != emitter) {
					emitter.Stop ();
				}
			});
	}
}
