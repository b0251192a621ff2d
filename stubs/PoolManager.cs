// Stand-in for the object pool package (PathologicalGames): pools reuse despawned instances of a prefab before making new ones.
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace PathologicalGames
{
	public static class PoolManager
	{
		public static readonly SpawnPoolsDict Pools = new SpawnPoolsDict();
	}

	public class SpawnPoolsDict : Dictionary<string, SpawnPool>
	{
		public delegate void OnCreatedDelegate(SpawnPool pool);

		readonly Dictionary<string, OnCreatedDelegate> onCreated = new Dictionary<string, OnCreatedDelegate>();

		// Runs when a pool of that name is created.
		public void AddOnCreatedDelegate(string poolName, OnCreatedDelegate createdDelegate)
		{
			OnCreatedDelegate current;
			onCreated[poolName] = onCreated.TryGetValue(poolName, out current) ? current + createdDelegate : createdDelegate;
		}

		internal void Created(SpawnPool pool)
		{
			this[pool.poolName] = pool;
			OnCreatedDelegate created;
			if (onCreated.TryGetValue(pool.poolName, out created)) { created(pool); }
		}

		public new void Clear()
		{
			base.Clear();
			onCreated.Clear();
		}
	}

	public class SpawnPool : MonoBehaviour
	{
		public string poolName = "";
		readonly Dictionary<Transform, GameObject> spawned = new Dictionary<Transform, GameObject>();
		readonly Dictionary<GameObject, Stack<Transform>> despawned = new Dictionary<GameObject, Stack<Transform>>();

		void Awake() { PoolManager.Pools.Created(this); }

		void OnDestroy()
		{
			SpawnPool registered;
			if (PoolManager.Pools.TryGetValue(poolName, out registered) && registered == this) { PoolManager.Pools.Remove(poolName); }
		}

		public Transform Spawn(GameObject prefab, Vector3 position, Quaternion rotation)
		{
			Stack<Transform> idle;
			Transform instance;
			if (despawned.TryGetValue(prefab, out idle) && idle.Count > 0)
			{
				instance = idle.Pop();
				instance.position = position;
				instance.rotation = rotation;
				instance.gameObject.SetActive(true);
			}
			else
			{
				instance = ((GameObject)Instantiate(prefab, position, rotation)).transform;
				instance.parent = transform;
			}
			spawned[instance] = prefab;
			instance.gameObject.SendMessage("OnSpawned", this, SendMessageOptions.DontRequireReceiver);
			return instance;
		}

		public ParticleSystem Spawn(ParticleSystem prefab, Vector3 position, Quaternion rotation)
		{
			return Spawn(prefab.gameObject, position, rotation).GetComponent<ParticleSystem>();
		}

		public AudioSource Spawn(AudioSource prefab, Vector3 position, Quaternion rotation)
		{
			return Spawn(prefab.gameObject, position, rotation).GetComponent<AudioSource>();
		}

		public bool IsSpawned(Transform instance) { return spawned.ContainsKey(instance); }

		// The instance goes back under the pool, inactive, until it is spawned again.
		public void Despawn(Transform instance)
		{
			GameObject prefab;
			if (!instance || !spawned.TryGetValue(instance, out prefab)) { return; }
			spawned.Remove(instance);
			instance.gameObject.SendMessage("OnDespawned", this, SendMessageOptions.DontRequireReceiver);
			instance.gameObject.SetActive(false);
			instance.parent = transform;
			Stack<Transform> idle;
			if (!despawned.TryGetValue(prefab, out idle)) { despawned[prefab] = idle = new Stack<Transform>(); }
			idle.Push(instance);
		}

		public void Despawn(Transform instance, float seconds) { StartCoroutine(DespawnLater(instance, seconds)); }

		IEnumerator DespawnLater(Transform instance, float seconds)
		{
			yield return new WaitForSeconds(seconds);
			Despawn(instance);
		}
	}
}
