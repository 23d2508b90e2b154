using UnityEngine;
using System.Collections;
using PathologicalGames;						// Optional, just for shortened spawning code below.

/// <summary>
/// A really simple emitter script example. Of course, you can make your own
/// timers or other spawning checks turn on/off the spawner coroutine, but this
/// should give you a general idea of how easy it is and some options to do more.
/// </summary>
public class ReallySimpleParticleSpawner : MonoBehaviour
{                                                   
	public string                       poolName;
	public ParticleSystem              prefab;
	public float		                spawnInterval = 1f;
	
	void Start ()
	{
		StartCoroutine( ParticleSpawner() );
	}
	
	IEnumerator ParticleSpawner ()
	{
		// The pool is looked up by name on every pass, so it must exist for the whole lifetime of
		// this loop.
		while( true )
		{
			// This is the quick and easy way to spawn once you have the pool name.
			// No need to hold references. Make managers for your pools if you need
			// too (see other examples).
			PoolManager.Pools[poolName].Spawn(
				prefab, 
				transform.position, 
				transform.rotation
				);
			
			// An interval of 0 resumes the loop on the next frame, so one instance spawns per
			// frame.
			yield return new WaitForSeconds( spawnInterval );
		}
	}
}
