/*
 * Loops forever: after each interval it spawns an effect and polls every 3 seconds until it and
 * its children finish. It then spawns a second copy and despawns it after 2 seconds. After a
 * 2-second wait it spawns a third copy, which this loop never despawns.
 */
using UnityEngine;
using System.Collections;

		/// <summary>
		/// This script shows how to spawn an effect, wait until it's done and
		/// spawn it again.
		/// </summary>
		public class ParticleWaitTest : MonoBehaviour
		{
			public  string               particlesPoolName;
			public  ParticleSystem		particleSystemPrefab;

			public	float				spawnInterval		= 0.25f;
			
			private IEnumerator Start()
			{
				var particlesPool = PathologicalGames.PoolManager.Pools[particlesPoolName];
				var prefabPos		= particleSystemPrefab.transform.position;
				var prefabRot 		= particleSystemPrefab.transform.rotation;
				
				while( true )
				{
					yield return new WaitForSeconds( spawnInterval );

					ParticleSystem emitter = particlesPool.Spawn(
							particleSystemPrefab,
							prefabPos,
							prefabRot
							);
					
					// IsAlive(true) includes child particle systems, so the wait lasts until every
					// child has stopped.
					while( emitter.IsAlive( true ) ) {
						yield return new WaitForSeconds( 3 );	// just a test
					}
					
					ParticleSystem inst = particlesPool.Spawn(
						particleSystemPrefab,
						prefabPos,
						prefabRot
						);
					particlesPool.Despawn( inst.transform, 2 );
					yield return new WaitForSeconds( 2 );
					particlesPool.Spawn(
						particleSystemPrefab,
						prefabPos,
						prefabRot
						);
				}
			}
		}
