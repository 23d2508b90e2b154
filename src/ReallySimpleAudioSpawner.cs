using UnityEngine;
using System.Collections;
using PathologicalGames;

public class ReallySimpleAudioSpawner : MonoBehaviour
{
	SpawnPool                                   pool;
	public float			                    spawnInterval = 2f;
	public AudioSource                          prefab;
	public AudioSource                          musicPrefab;

	void Start()
	{
		// The SpawnPool must be on this same GameObject, or every Spawn call below has no pool.
		this.pool = gameObject.GetComponent<SpawnPool>();
		StartCoroutine(Spawner());
		if(musicPrefab != null) {
			StartCoroutine(MusicSpawner());
		}
	}
	
	IEnumerator MusicSpawner()
	{
		// Walks a fixed sequence once: spawn, despawn after 2 s, spawn again, then stop the clip
		// without despawning.
		var music = pool.Spawn(this.musicPrefab);
		yield return new WaitForSeconds(2);
		
		pool.Despawn(music.transform);
		yield return new WaitForSeconds(1);
			  
		music = pool.Spawn(this.musicPrefab);
		yield return new WaitForSeconds(2);
		music.Stop();	// Force it to stop. We don't despawn, just disable this clip.
		
		// Hit play and stop again
		yield return new WaitForSeconds(1);
		music = pool.Spawn(this.musicPrefab);
		yield return new WaitForSeconds(2);
		music.Stop();
		
	}
	
	/// <summary>
	/// Spawns one sound every spawnInterval seconds for as long as this object is active.
	/// </summary>
	IEnumerator Spawner()
	{
		while(true)
		{
			// Spawn at this location/rotation
			AudioSource item    = pool.Spawn(this.prefab, this.transform.position, this.transform.rotation);
			
			// Lets add some variablility
			item.pitch          = Random.Range(.7f, 1.4f);
			
			// Pause this spawner
			yield return new WaitForSeconds(this.spawnInterval);
		}
	}
}
