using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// PARTICLE WAIT TEST
/// 
/// This script demonstrates waiting for a spawned particle system to 
/// finish before spawning again, and despawning an instance after a delay.
/// 
/// </summary>
public class ParticleWaitTest : MonoBehaviour
{
	public string particlesPoolName;
	public ParticleSystem particleSystemPrefab;
	public float spawnInterval = 0.25f;


	IEnumerator Start()
	{
		// The pool name must already be registered in PoolManager when Start runs.
		SpawnPool particlesPool = PoolManager.Pools[particlesPoolName];
		ParticleSystem prefab = particleSystemPrefab;
		// The position and rotation are read once, so moving the prefab later has no effect.
		Vector3 prefabXform = particleSystemPrefab.transform.position;
		Quaternion prefabRot = particleSystemPrefab.transform.rotation;
		
		while (true)
		{
			yield return new WaitForSeconds(spawnInterval);

			ParticleSystem emitter = particlesPool.Spawn(
				prefab, prefabXform, prefabRot
				);

			// Polls every 3 seconds. Passing true also waits for child particle systems.
			while (emitter.IsAlive(true))
			{
				yield return new WaitForSeconds(3f);
			}

			ParticleSystem instance =
				particlesPool.Spawn(prefab, prefabXform, prefabRot);
			// The instance returns to the pool 2 seconds after it spawns.
			particlesPool.Despawn(instance.transform, 2f);

			yield return new WaitForSeconds(2f);

			// This third spawn is neither waited on nor despawned here.
			particlesPool.Spawn(prefab, prefabXform, prefabRot);
		}
	}
}
