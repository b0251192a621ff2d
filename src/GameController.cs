/*
 * Runs one stage's flow from an object that also carries a PlayMakerFSM. On Start it opens the
 * tagged curtain. Other scripts query it for the stage index, the pig limit, whether the group can
 * attack, and whether time is up. Its phase methods send events to the clock, the leader pig, the
 * wolf and its own FSM. Each ending (time up, pig bitten, wolf dead) logs an analytics event keyed
 * by stageIndex, broadcasts LOSE or WIN to every FSM, and later sends FINISHED_DRAMA through
 * SendEevnt. Level end and epilogue stop tweens, close the curtain and then load another scene, in
 * that timed order.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(PlayMakerFSM))]
public class GameController : MonoBehaviourEx {
	private const float ATTACK_SPAWN = .1f;
	[SerializeField]
	Setting setting;
	[SerializeField]
	int stageIndex;
	[SerializeField]
	float clearDramaSecond;
	[SerializeField]
	float startDelay;

	/// <summary>
	/// Set only by _StartTimeUp and never cleared within this class, so IsTimeUp stays true for the
	/// rest of the scene once time runs out.
	/// </summary>
	bool isTimeUp = false;

	public override void Start() {
		base.Start();

		var curtain = GameObject.FindGameObjectWithTag("curtain");
		if (curtain != null) {
			curtain.GetComponent<Curtain>().OpenCurtain();
		}
	}

	public int GetStageIndex() {
		return stageIndex;
	}

	public int GetMaxPigCount() {
		return setting.maxCountFriendPig;
	}

	/// <summary>
	/// True once the joined friend-pig count reaches the first entry of
	/// setting.countFriendPigThreashould. With a first entry of 5, four pigs give false and five
	/// give true. The list needs at least one entry.
	/// </summary>
	public bool IsAttackable() {
        var	count = FriendPig.GetJoinPigCount();
        return count >= setting.countFriendPigThreashould[0];
	}

	public bool IsTimeUp() {
		return isTimeUp;
	}

	[SerializeField]
	GameObject swipeAnimationPrefab;
	[SerializeField]
	Vector3 swipeAnimationPosition;

	/// <summary>
	/// The swipe hint appears only on stage 1, and only once. The prefab reference is nulled after
	/// instantiating, so later calls find nothing to spawn.
	/// </summary>
	public void CreateSwipe() {
		if (GetStageIndex() == 1) {
			if (swipeAnimationPrefab != null) {
				Instantiate(swipeAnimationPrefab, swipeAnimationPosition, Quaternion.identity);

				swipeAnimationPrefab = null;
			}
		}
	}

	void _StartTimeUp() {
		isTimeUp = true;
	}

	void _StartPigJump() {
		_MakeLeaderPigJump();
	}

	/// <summary>
	/// Every object tagged leader_pig gets JUMP, not just the first one found.
	/// </summary>
	void _MakeLeaderPigJump() {
		var leaders = GameObject.FindGameObjectsWithTag("leader_pig");
		foreach (var leader in leaders) {
			var fsm = leader.GetComponent<PlayMakerFSM>();
			fsm.SendEvent("JUMP");
		}
	}

	/// <summary>
	/// This controller's own FSM gets BACKWARD_START only when IsAttackable passes; otherwise no
	/// event is sent and the FSM stays where it is.
	/// </summary>
	void _StartBackwardCheck() {
		if (IsAttackable()) {
			var fsm = GetComponent<PlayMakerFSM>();
			fsm.SendEvent("BACKWARD_START");
		}
	}

	void _StartPlayBackward() {
		var flash = GameObject.FindGameObjectWithTag("game_timeup_flash");
		if (flash != null) {
			var text = flash.transform.FindChild("text").gameObject;
			var timeup = text.GetComponent<TimeUpLWF>();
			timeup.Pause();
		}
	}

	/// <summary>
	/// Undoes the pause from _StartPlayBackward, except when the FSM arrived from the pig_jump
	/// state, in which case the flash text is left as it is.
	/// </summary>
	void _StartPlayForward() {
		var flash = GameObject.FindGameObjectWithTag("game_timeup_flash");
		var fsm = GetComponent<PlayMakerFSM>();
		var beforeState = fsm.Fsm.PreviousActiveState.Name;
		if (flash != null && beforeState != "pig_jump") {
			var text = flash.transform.FindChild("text").gameObject;
			var timeup = text.GetComponent<TimeUpLWF>();
			timeup.Resume();
		}
	}

	void _StartStartDrama() {
		var text = GameObject.FindGameObjectWithTag("text_drama").GetComponent<TextDrama>();
		text.SetTextName("ready_go");
		_FlurryLogStart();
	}

	/// <summary>
	/// Each analytics helper sends one named event carrying stage_index as a string; this one also
	/// writes a debug line.
	/// </summary>
	void _FlurryLogStart() {
		Hashtable hashtable = new Hashtable();
		hashtable.Add("stage_index", stageIndex.ToString());
		FlurryManager.logEvent("start_drama", hashtable);
		Debug.Log("flurry start");
	}

	void _FlurryLogWolfDead() {
		Hashtable hashtable = new Hashtable();
		hashtable.Add("stage_index", stageIndex.ToString());
		FlurryManager.logEvent("wolf_dead", hashtable);
	}

	void _FlurryLogTimeUp() {
		Hashtable hashtable = new Hashtable();
		hashtable.Add("stage_index", stageIndex.ToString());
		FlurryManager.logEvent("time_up", hashtable);
	}

	void _FlurryLogPigWasBite() {
		Hashtable hashtable = new Hashtable();
		hashtable.Add("stage_index", stageIndex.ToString());
		FlurryManager.logEvent("pig_was_bite", hashtable);
	}

	/// <summary>
	/// Stops the clock if one exists and broadcasts LOSE to every FSM. FINISHED_DRAMA is queued
	/// behind a delay of 1, while the leader pig gets TIME_UP right away, so the pig reacts before
	/// the drama ends.
	/// </summary>
	void _StartTimeUpDrama() {
		_FlurryLogTimeUp();

		var clock = GameObject.FindGameObjectWithTag("clock");
		if (clock) {
			var fsm = clock.GetComponent<PlayMakerFSM>();
			fsm.SendEvent("RUN_END");
		}

		PlayMakerFSM.BroadcastEvent("LOSE");

		ExecuteDelay(1, () => {
			SendEevnt("FINISHED_DRAMA");
		});

		var leader = GameObject.FindGameObjectWithTag("leader_pig").GetComponent<PlayMakerFSM>();
		leader.SendEvent("TIME_UP");
	}

	/// <summary>
	/// Same opening as the time-up ending. Instead of finishing the drama itself, it sends
	/// START_BITE_DRAMA to the wolf and the leader pig after the delay. Both FSM references are
	/// looked up now, before the delay runs.
	/// </summary>
	void _StartPigWasBiteDrama() {
		_FlurryLogPigWasBite();

		var clock = GameObject.FindGameObjectWithTag("clock");
		if (clock) {
			var fsm = clock.GetComponent<PlayMakerFSM>();
			fsm.SendEvent("RUN_END");
		}

		PlayMakerFSM.BroadcastEvent("LOSE");

		var wolf = GameObject.FindGameObjectWithTag("wolf").GetComponent<PlayMakerFSM>();
		var pig = GameObject.FindGameObjectWithTag("leader_pig").GetComponent<PlayMakerFSM>();
		var receivers = new PlayMakerFSM[] { wolf, pig };
		ExecuteDelay(1, () => {
			foreach (var receiver in receivers) {
				receiver.SendEvent("START_BITE_DRAMA");
			}
		});
	}

	/// <summary>
	/// Additive loading keeps the current stage loaded underneath the result scene.
	/// </summary>
	void _StartResult() {
		Application.LoadLevelAdditive("endless_result");
	}

	/// <summary>
	/// The analytics event and the flash removal happen at once. The clear text, clock stop, WIN
	/// broadcast and saved clear all wait startDelay. FINISHED_DRAMA is only scheduled when that
	/// inner block runs, so it fires after startDelay + clearDramaSecond in total, e.g. 1 + 3 = 4.
	/// </summary>
	void _StartWolfDeadDrama() {
		_FlurryLogWolfDead();
		ExecuteDelay(startDelay, () => {
			var text = GameObject.FindGameObjectWithTag("text_drama").GetComponent<TextDrama>();
			text.SetTextName("ui_run_game_clear");

			var clock = GameObject.FindGameObjectWithTag("clock");
			if (clock) {
				var fsm = clock.GetComponent<PlayMakerFSM>();
				fsm.SendEvent("RUN_END");
			}

			PlayMakerFSM.BroadcastEvent("WIN");

			// Overwrites any earlier currentClearNum with this stage's index.
			PlayerPrefs.SetInt("currentClearNum", stageIndex);

			ExecuteDelay(clearDramaSecond, () => {
				SendEevnt("FINISHED_DRAMA");
			});
		});

		var flash = GameObject.FindGameObjectWithTag("game_timeup_flash");
		Destroy(flash);
	}

	void _StartSetup() {
		var obj = GameObject.FindGameObjectWithTag("clock");
		if (obj != null) {
			var fsm = obj.GetComponent<PlayMakerFSM>();
			fsm.SendEvent("START_TIMER");
		}
	}

	/// <summary>
	/// Timed teardown: tweens stop at 0.5, the curtain starts closing at 1, and the select scene
	/// loads at 3, leaving two units between the curtain close and the scene change.
	/// </summary>
	void _StartLevelEnd() {
		ExecuteDelay(.5f, () => {
			iTween.Stop();
		});

		ExecuteDelay(1, () => {
			var curtain = GameObject.FindGameObjectWithTag("curtain");
			if (curtain != null) {
				var curtainComponent = curtain.GetComponent<Curtain>();
				curtainComponent.CloseCurtain();
			}
		});

		ExecuteDelay(3, () => {
			Application.LoadLevel("select");
		});
	}

	/// <summary>
	/// Forwards APPEAR_AD unconditionally.
	/// </summary>
	void _StartAdCheck() {
        	SendEevnt("APPEAR_AD");
    }

    /// <summary>
    /// Expects an AdManager on this same object.
    /// </summary>
    void _StartAdAppear() {

        var ad = GetComponent<AdManager>();
        ad.ShowInterstitial();
    }

    void _StartSwitchWolf() {
        var wolf = GameObject.FindGameObjectWithTag("wolf").GetComponent<PlayMakerFSM>();
        wolf.SendEvent("APPEAR_NEXT_WOLF");
    }

	/// <summary>
	/// Same timed sequence as _StartLevelEnd, but it ends on the epilogue scene.
	/// </summary>
	void _StartEpilogue() {
		ExecuteDelay(0.5f, () => {
			iTween.Stop();
		});
		
		ExecuteDelay(1, () => {
			var curtain = GameObject.FindGameObjectWithTag("curtain");
			if (curtain != null) {
				var curtainComponent = curtain.GetComponent<Curtain>();
				curtainComponent.CloseCurtain();
			}
		});
		
		ExecuteDelay(3, () => {
			Application.LoadLevel("epilogue");
		});
	}
}
