using UnityEngine;
using System.Collections;
using PathologicalGames;

/// <summary>
/// THIS SCRIPTS NO AT ALL ESSENTIAL TO PLAYING WITH THE SAMPLE!  It's only one
/// simple way to control spawning audio sources over a extended period of 
/// time.
/// </summary>
public class ReallySimpleAudioSpawner : MonoBehaviour
{
	public AudioSource prefab;
	public float spawnInterval = 2f;
	
	SpawnPool pool;

	void Start()
	{
		// The SpawnPool must be on the same GameObject.
		pool = this.GetComponent<SpawnPool>();
		StartCoroutine(Spawner());
	}
	
	IEnumerator Spawner()
	{
		// Spawns right away, then once per interval, for as long as this component runs.
		while (true)
		{
			AudioSource effect = pool.Spawn(
				prefab, transform.position, transform.rotation
			);

			// Each spawn gets a pitch between 0.7 and 1.4, so repeats sound different.
			effect.pitch = Random.Range(0.7f, 1.4f);

			yield return new WaitForSeconds(spawnInterval);
		}
	}
}
