/*
 * Plays the configured sound once whenever a Player-tagged object collides with this one.
 */
using UnityEngine;
using DarkTonic.MasterAudio;

public class ColliderSound : MonoBehaviour
{
    [SerializeField]
    private string soundOnCollide;
    
	void OnCollisionEnter(Collision collision)
	{
		if(collision.gameObject.CompareTag("Player"))
		{
			MasterAudio.PlaySoundAndForget(soundOnCollide);
		}
	}
}
