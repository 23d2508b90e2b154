using UnityEngine;
using PathologicalGames;						// Extends PoolManager

		/// <summary>
		/// Example class is attached to a pool prefab and responds to events.
		/// </summary>
		public class OnSpawnedExample : MonoBehaviour
		{
			/// <summary>
			/// The pool calls these by method name on each reused instance, so keep the names and
			/// the SpawnPool parameter.
			/// </summary>
			private void OnSpawned( SpawnPool pool )		// Called when spawned
			{
				Debug.Log(string.Format(
					"OnSpawnedExample | OnSpawned running for '{0}' in pool '{1}'.",
					name, pool.poolName 
					));
			}
			
			/// <summary>
			/// Runs on return to the pool, not on destruction, so it can run many times per object.
			/// </summary>
			private void OnDespawned( SpawnPool pool )	// Called when despawned
			{
				Debug.Log(string.Format(
					"OnSpawnedExample | OnDespawned unning for '{0}' in pool '{1}'.",
					name, pool.poolName 
					));
			}
		}
