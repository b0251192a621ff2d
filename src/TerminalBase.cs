using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;

/// <summary>
/// On a stage set's terminal children: returns the pooled objects under it to their pools.
/// </summary>
public class TerminalBase : MonoBehaviour
{
	public void BackToPool()
	{
		// Copied first: a despawn reparents the child under its pool while we iterate.
		List<Transform> children = transform.Cast<Transform>().ToList();
		foreach (Transform child in children)
		{
			foreach (SpawnPool pool in PoolManager.Pools.Values)
			{
				if (pool.IsSpawned(child))
				{
					pool.Despawn(child);
					break;
				}
			}
		}
	}
}
