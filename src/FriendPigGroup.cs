/*
 * Spawns size pigs from the pool in a row centred on this object, spaced by the prefab's x scale,
 * once at Start and again on demand from the context menu.
 */
using UnityEngine;
using PathologicalGames;

public class FriendPigGroup : MonoBehaviourEx
{
	[SerializeField]
	int size;

	[SerializeField, LoadFromPath("Assets/Project/Prefab/Character/Pig/friend_pig.prefab")]
	GameObject friendPigPrefab;

	public override void Start()
	{
		base.Start();

		CreateGroup();
	}

	[ContextMenu("CreateGroup")]
	public void CreateGroup()
	{
		float pigWidth = friendPigPrefab.transform.localScale.x;
		for(int i = 0; i < size; i++)
		{
			// For size 4 and width 1 the offsets are -2, -1, 0, 1, so an even row sits half a pig
			// left of centre.
			var spawnedObject = PathologicalGames.PoolManager.Pools["friend_pig_pool"].Spawn(friendPigPrefab, transform.position + Vector3.right * (i - size/2f) * pigWidth, Quaternion.identity);

			// The position is set again after parenting so that the pig ends up exactly in its
			// slot.
			spawnedObject.parent = transform;
			spawnedObject.position = transform.position + Vector3.right * (i - size/2f) * pigWidth;
		}
	}
}
