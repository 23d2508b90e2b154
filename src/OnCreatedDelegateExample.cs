using UnityEngine;
using PathologicalGames;

		/// <summary>
		/// Example class is attached to a pool prefab and responds to events using OnCreatedDelegates.
		/// </summary>
		public class OnCreatedDelegateExample : MonoBehaviour
		{
			/// <summary>
			/// Must match the name of an existing pool, or the delegate is never attached to
			/// anything.
			/// </summary>
			public string  poolName = "Shapes";
			
			private void Awake()
			{
				// The delegate should be added in Awake() because OnCreated events occur at Start().
				PoolManager.Pools.AddOnCreatedDelegate(poolName, this.RunMe);
			}
			
			/// <summary>
			/// Receives the pool once it has been created.
			/// </summary>
			public void    RunMe( SpawnPool pool )
			{ Debug.Log( "OnCreatedDelegateExample RunMe ran for pool " + pool.poolName ); }
		}
