/*
 * Logs each spawn and despawn of this object through a PathologicalGames SpawnPool, naming both
 * the object and its pool.
 */
using UnityEngine;

public class OnSpawnedExample : MonoBehaviour
{
    void OnSpawned(PathologicalGames.SpawnPool pool)
    {
        Debug.Log(string.Format("OnSpawnedExample | OnSpawned running for '{0}' in pool '{1}'.",
            name, pool.poolName));
    }

    void OnDespawned(PathologicalGames.SpawnPool pool)
    {
        Debug.Log(string.Format("OnSpawnedExample | OnDespawned unning for '{0}' in pool '{1}'.",
            name, pool.poolName));
    }
}
