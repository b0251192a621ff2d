using UnityEngine;
using PathologicalGames;

/// <summary>
/// On a stage set's "platform" child: takes a platform of its size from the pool and gives it back.
/// </summary>
public class PlatformCreator : MonoBehaviourEx
{
	private const string POOL_NAME = "platform_pool";

	[SerializeField]
	GameObject platformPrefab;

	[SerializeField]
	int size;

	Transform platform;

	public override void Start()
	{
		base.Start();
		platform = PoolManager.Pools[POOL_NAME].Spawn(platformPrefab, transform.position, Quaternion.identity);
		platform.parent = transform;

		Platform p = platform.GetComponent<Platform>();
		p.SetSize(size);
		// A reused platform keeps its pieces and does not run Start again, so it is refreshed here.
		// A new one has no pieces yet; its own Start builds them at this size.
		if (platform.childCount > 0)
		{
			p.OnSpawn();
		}
	}

	public void BackToPool()
	{
		if (platform == null)
		{
			return;
		}
		PoolManager.Pools[POOL_NAME].Despawn(platform);
		platform = null;
	}
}
