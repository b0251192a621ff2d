using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// THIS SCRIPTS NO AT ALL ESSENTIAL TO PLAYING WITH THE SAMPLE!  It's only one
/// simple way to control spawning particle effects over a extended period of 
/// time.
/// </summary>
public class ReallySimpleParticleSpawner : MonoBehaviour
{
	public string poolName;
	public ParticleSystem prefab;
	public float spawnInterval = 1f;

	void Start()
	{
		// The first spawn happens at Start with no delay.
		StartCoroutine(ParticleSpawner());
	}
	
	IEnumerator ParticleSpawner()
	{
		while (true)
		{
			// The pool is looked up by name on every spawn. The name must exist in
			// PoolManager.Pools.
			PoolManager.Pools[poolName].Spawn(
				prefab, transform.position, transform.rotation
			);
			
			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
