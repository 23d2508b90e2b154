/*
 * Gives a single call that plays the gems sparkle particle effect.
 */
using UnityEngine;

public class GemsRewardButton : MonoBehaviour
{
	[SerializeField] private ParticleSystem gemsSparks;

	public void PlaySparks()
	{
		gemsSparks.Play();
	}
}
