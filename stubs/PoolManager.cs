// Small stand-in for Path-o-logical Games' PoolManager (object pooling for Unity), not the real library.
// A SpawnPool registers itself by name; Spawn reuses a despawned instance of the same prefab or makes a
// new one under the pool, and Despawn deactivates it. OnSpawned / OnDespawned(pool) go to the instance's
// scripts by name.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
    public static class PoolManager
    {
        public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();

        static PoolManager()
        {
            Host.Resetting += Pools.Clear;
        }
    }

    /// <summary>The pools by name.</summary>
    public class SpawnPoolsDict
    {
        private readonly Dictionary<string, SpawnPool> pools = new Dictionary<string, SpawnPool>();
        private readonly Dictionary<string, Action<SpawnPool>> onCreated = new Dictionary<string, Action<SpawnPool>>();

        public SpawnPool this[string poolName] => pools[poolName];

        /// <summary>Called when the pool of that name starts, or at once if it already has.</summary>
        public void AddOnCreatedDelegate(string poolName, Action<SpawnPool> createdDelegate)
        {
            if (pools.TryGetValue(poolName, out var pool) && pool.hasStarted)
            {
                createdDelegate(pool);
                return;
            }
            onCreated.TryGetValue(poolName, out var waiting);
            onCreated[poolName] = waiting + createdDelegate;
        }

        internal void Add(SpawnPool pool)
        {
            pools[pool.poolName] = pool;
        }

        internal void Started(SpawnPool pool)
        {
            if (onCreated.TryGetValue(pool.poolName, out var created))
            {
                onCreated.Remove(pool.poolName);
                created(pool);
            }
        }

        internal void Clear()
        {
            pools.Clear();
            onCreated.Clear();
        }
    }

    public class SpawnPool : MonoBehaviour
    {
        public string poolName = "";

        [NonSerialized] internal bool hasStarted;
        private readonly Dictionary<Transform, Transform> prefabOf = new Dictionary<Transform, Transform>();
        private readonly List<Transform> despawned = new List<Transform>();

        private void Awake()
        {
            PoolManager.Pools.Add(this);
        }

        private void Start()
        {
            hasStarted = true;
            PoolManager.Pools.Started(this);
        }

        /// <summary>Spawns at the prefab's own position and rotation.</summary>
        public T Spawn<T>(T prefab) where T : Component
        {
            return Spawn(prefab, prefab.transform.position, prefab.transform.rotation);
        }

        public T Spawn<T>(T prefab, Vector3 position, Quaternion rotation) where T : Component
        {
            var instance = despawned.Find(t => prefabOf[t] == prefab.transform);
            if (instance != null)
            {
                despawned.Remove(instance);
                instance.position = position;
                instance.rotation = rotation;
            }
            else
            {
                instance = Instantiate(prefab, position, rotation).transform;
                instance.SetParent(transform, true);
                prefabOf[instance] = prefab.transform;
            }
            instance.gameObject.SetActive(true);

            var particles = instance.GetComponent<ParticleSystem>();
            if (particles != null)
            {
                particles.Play();
            }
            var audio = instance.GetComponent<AudioSource>();
            if (audio != null)
            {
                audio.Play();
            }
            instance.gameObject.SendMessage("OnSpawned", this);
            return instance.GetComponent<T>();
        }

        public void Despawn(Transform instance)
        {
            instance.gameObject.SendMessage("OnDespawned", this);
            instance.gameObject.SetActive(false);
            despawned.Add(instance);
        }

        /// <summary>Despawns after that many seconds of game time.</summary>
        public void Despawn(Transform instance, float seconds)
        {
            StartCoroutine(DespawnLater(instance, seconds));
        }

        private IEnumerator DespawnLater(Transform instance, float seconds)
        {
            yield return new WaitForSeconds(seconds);
            Despawn(instance);
        }
    }
}
