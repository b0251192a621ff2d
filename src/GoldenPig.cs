/*
 * A pickup that the leader pig, running or jumping, fills the friend-pig group with. It tops the
 * group up to the stage maximum by spawning the shortfall from the cage spawner, shows an effect,
 * destroys itself and plays a sound. Spawning is refused outside play_ states and when the group
 * is already full.
 */
using UnityEngine;

public class GoldenPig : MonoBehaviour {
	[SerializeField]
	GameObject effectPrefab;

	public void OnTriggerEnter2D(Collider2D collider) {
		switch(LayerMask.LayerToName(collider.gameObject.layer)) {
		case "LeaderPig":
			_Spawn();
			break;

		case "LeaderPigOnJump":
			_Spawn();
			break;

		default:
			break;
		}
	}

	void _Spawn() {
		if (!_CanSpawn()) {
			return;
		}

		var count = FriendPig.GetJoinPigCount();
		var gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		var max = gameController.GetMaxPigCount();
		// The shortfall to spawn: with a maximum of 30 and 22 joined pigs, 8 are spawned.
		var spawnCount = max - count;
		
		var pigCage = GameObject.FindGameObjectWithTag("spawn_in_cage").GetComponent<Spawner>();
		pigCage.Spawn(spawnCount);

		Instantiate(effectPrefab, pigCage.transform.position + Vector3.left *2 + Vector3.up *2, Quaternion.identity);

		Destroy(gameObject);
		
		_PlaySound();
	}

	bool _CanSpawn() {
		var gameController = GameObject.FindGameObjectWithTag("GameController").GetComponent<GameController>();
		var gameState = GameObject.FindGameObjectWithTag("GameController").GetComponent<PlayMakerFSM>();
		var currentState = gameState.ActiveStateName;

		// Any active state whose name contains play_ counts as play time.
		if (!currentState.Contains("play_")) {
			return false;
		}

		var max = gameController.GetMaxPigCount();
		var count = FriendPig.GetJoinPigCount();
		return count < max;
	}

	void _PlaySound() {
		SEManager se = GameObject.FindGameObjectWithTag("sound_manager").GetComponent<SEManager>();
		se.PlaySoundEffect("cb_se_getsb_1");
	}
}
