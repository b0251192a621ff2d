// The start: plays the engine's part for one round of stage 1 on the stand-ins. It builds the scene
// (StageScene.cs), runs frames, reports contacts as the physics engine would, sends animation events
// as the animator would and moves the state machines where their graphs' own actions would.
// Usage: dotnet run --project start -- [friend pigs reaching the leader, default 12]
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using S = StageScene;

public static class Program
{
	const float Step = 0.02f;
	static readonly HashSet<Rigidbody2D> grounded = new HashSet<Rigidbody2D>();
	static readonly HashSet<FriendPig> thrownHits = new HashSet<FriendPig>();

	public static int Main(string[] args)
	{
		int arriving = args.Length > 0 ? int.Parse(args[0]) : 12;
		PlayerLoop.Echo = false;
		S.RegisterSelect();
		PlayerLoop.Build(() => S.BuildRun(arriving));
		Run(0.04f);
		var curtainAnimator = S.curtain.GetComponent<Animator>();
		Say("start: curtain IsOpen " + curtainAnimator.GetBool("IsOpen") + ", controller " + S.controller.ActiveStateName + ", clock " + S.clock.ActiveStateName);

		S.controller.SendEvent("FINISHED"); // setup's actions are done
		Say("start_drama: controller " + S.controller.ActiveStateName + ", texts [" + Texts() + "]");
		Run(1f);
		S.textDrama.transform.Find("ready_go(Clone)").gameObject.SendMessage("_SendFinishDramaSignal"); // the text's animation event
		PlayMakerFSM.BroadcastEvent("FORWARD"); // play_forward's action: the forward phase
		Run(Step);
		Say("forward: controller " + S.controller.ActiveStateName + ", clock " + S.clock.ActiveStateName + ", wolf " + S.wolfFsm.ActiveStateName
			+ ", wolf HP gauge " + Gauge(S.wolfGauge) + ", texts [" + Texts() + "]");

		var stray = GameObject.FindGameObjectsWithTag("friend_pig").OrderBy(p => p.transform.position.x).ToList();
		for (int i = 0; i < stray.Count; i++)
		{
			stray[i].SendMessage("OnTriggerEnter2D", S.leader.collider2D); // the leader reaches the pig
			Say("pig " + (i + 1) + " touches the leader: " + stray[i].GetComponent<PlayMakerFSM>().ActiveStateName + ", joined " + FriendPig.GetJoinPigCount()
				+ ", pig gauge " + Gauge(S.pigGauge) + HerdSigns());
			Run(0.1f);
		}
		Run(1f);
		Say("herd: " + InState("run_right") + " pigs run_right, refused " + InState("run_left_without_join") + ", cage width "
			+ GameObject.FindWithTag("pig_cage").transform.localScale.x.ToString("0.00") + ", attackable " + Controller().IsAttackable());

		S.controller.SetState("pig_jump"); // the player taps
		Say("jump: controller " + S.controller.ActiveStateName + ", leader " + S.leaderFsm.ActiveStateName + ", layer " + LayerMask.LayerToName(S.leader.layer)
			+ ", velocity y " + S.leader.rigidbody2D.velocity.y.ToString("0.0") + ", force jumper " + (GameObject.Find("force_jumper(Clone)") != null) + ", sound " + Sound());
		S.controller.SendEvent("FINISHED"); // pig_jump's actions are done
		Run(3f, () => S.leaderFsm.ActiveStateName == "run_right");
		Say("landed: leader " + S.leaderFsm.ActiveStateName + ", layer " + LayerMask.LayerToName(S.leader.layer) + ", controller " + S.controller.ActiveStateName);

		S.controller.SendEvent("SWIPE_BACK"); // the player swipes left: backward_check
		if (S.controller.ActiveStateName == "play_backward") { Attack(); }
		else
		{
			Say("turn refused: controller " + S.controller.ActiveStateName + ", joined " + FriendPig.GetJoinPigCount() + ", attackable " + Controller().IsAttackable());
			S.controller.SendEvent("FINISHED"); // backward_check's actions are done
			Say("controller " + S.controller.ActiveStateName);
		}
		if (S.controller.ActiveStateName == "play_forward") { TimeUp(); }

		Run(1.05f);
		Say("level_end: controller " + S.controller.ActiveStateName + ", curtain IsClose " + curtainAnimator.GetBool("IsClose"));
		Run(2.1f, () => Application.loadedLevelName == "select");
		Say("select loaded: " + Application.loadedLevelName + ", currentClearNum " + PlayerPrefs.GetInt("currentClearNum") + ", maxClearNum "
			+ PlayerPrefs.GetInt("maxClearNum") + ", " + Stages());
		S.select["stages"].SendMessage("_OnStageAnimEnd"); // animation events of the select screen
		Say("stage animation ends: " + Stages());
		Run(0.6f);
		if (S.select["smoke_center"].activeSelf)
		{
			Say("unlock: " + Stages() + ", sound " + Sound());
			S.select["stages"].SendMessage("_OnSmokeAnimEnd");
			Run(1.1f);
			Say("smoke animation ends: " + Stages() + ", unlock sound playing " + S.select["unlock"].GetComponent<AudioSource>().isPlaying);
		}

		var errors = PlayerLoop.Errors.Select(e => e.ToString()).Concat(PlayerLoop.Log.Where(l => l.StartsWith("Error"))).ToList();
		errors.ForEach(e => Console.Error.WriteLine("error: " + e));
		return errors.Count == 0 ? 0 : 1;
	}

	// The herd turned: the leader attacks 3 s later at the level the herd gives, until the wolf dies or no pig is left.
	static void Attack()
	{
		PlayMakerFSM.BroadcastEvent("BACKWARD"); // play_backward's action: the backward phase
		Say("turn: controller " + S.controller.ActiveStateName + ", leader " + S.leaderFsm.ActiveStateName + ", pigs run_left " + InState("run_left")
			+ ", clock " + S.clock.ActiveStateName + ", wolf " + S.wolfFsm.ActiveStateName);
		Run(3.05f);
		var special = GameObject.Find("special_attack(Clone)");
		Say("attack level " + S.leader.GetComponent<LeaderPig>().GetAttackLevel() + ": "
			+ (special != null ? "special attack carries " + special.transform.childCount + " (leader " + (S.leader.transform.parent == special.transform) + "), sound " + Sound() : "pigs thrown"));
		Run(10f, () => S.controller.ActiveStateName != "play_backward");
		Say("attack over: controller " + S.controller.ActiveStateName + ", wolf " + S.wolfFsm.ActiveStateName + ", wolf HP gauge " + Gauge(S.wolfGauge)
			+ ", live " + S.wolf.GetComponent<Wolf>().IsLive() + ", herd " + FriendPig.GetJoinPigCount() + ", pig gauge " + Gauge(S.pigGauge));
		if (S.controller.ActiveStateName == "play_forward") // the herd is used up and the wolf lives
		{
			PlayMakerFSM.BroadcastEvent("FORWARD"); // play_forward's action: the forward phase
			Say("back to forward: leader " + S.leaderFsm.ActiveStateName + ", wolf " + S.wolfFsm.ActiveStateName + ", clock " + S.clock.ActiveStateName);
			return;
		}
		Run(0.55f);
		Say("win: texts [" + Texts() + "], clock " + S.clock.ActiveStateName + ", leader " + S.leaderFsm.ActiveStateName + ", wolf " + S.wolfFsm.ActiveStateName
			+ ", currentClearNum " + PlayerPrefs.GetInt("currentClearNum"));
		Run(1.05f);
		Say("victory sound " + Sound() + ", special attack gone " + (GameObject.Find("special_attack(Clone)") == null) + ", leader under " + S.leader.transform.parent.name);
		Run(3f, () => S.controller.ActiveStateName == "level_end");
	}

	// Play goes on forward until the clock runs out.
	static void TimeUp()
	{
		Run(30f, () => Texts().Contains("ui_run_game_timeup"));
		Say("5 s left: texts [" + Texts() + "], controller " + S.controller.ActiveStateName);
		Run(30f, () => S.controller.ActiveStateName == "time_up");
		Say("time up: controller " + S.controller.ActiveStateName + ", IsTimeUp " + Controller().IsTimeUp());
		S.controller.SendEvent("FINISHED"); // time_up's actions are done
		Say("time_up_drama: controller " + S.controller.ActiveStateName + ", clock " + S.clock.ActiveStateName + ", leader " + S.leaderFsm.ActiveStateName
			+ ", wolf " + S.wolfFsm.ActiveStateName + ", currentClearNum " + PlayerPrefs.GetInt("currentClearNum"));
		Run(1.1f, () => S.controller.ActiveStateName == "level_end");
	}

	// Frames of the player loop, each followed by what the physics engine would report.
	static void Run(float seconds, Func<bool> until = null)
	{
		for (float t = 0; t < seconds - 1e-4f; t += Step)
		{
			if (until != null && until()) { return; }
			PlayerLoop.Frame(Step);
			Physics();
		}
	}

	// The ground at y 0 stops solid bodies (their first touch is a contact); a thrown pig reaching the wolf touches it.
	static void Physics()
	{
		foreach (var go in GameObject.FindGameObjectsWithTag("friend_pig").Concat(GameObject.FindGameObjectsWithTag("leader_pig")))
		{
			var body = go.rigidbody2D;
			Vector3 p = go.transform.position;
			if (p.y <= 0 && !body.isKinematic && go.collider2D.enabled && !go.collider2D.isTrigger)
			{
				go.transform.position = new Vector3(p.x, 0, p.z);
				body.velocity = new Vector2(body.velocity.x, 0);
				if (grounded.Add(body)) { go.SendMessage("OnCollisionEnter2D", new Collision2D(S.ground)); }
			}
			else if (p.y > 0) { grounded.Remove(body); }

			var pig = go.GetComponent<FriendPig>();
			if (pig != null && pig.IsThrown() && p.x <= S.wolf.transform.position.x + 1 && thrownHits.Add(pig))
			{
				S.wolf.SendMessage("OnTriggerEnter2D", go.collider2D);
				go.SendMessage("OnTriggerEnter2D", S.wolf.collider2D);
				Say("thrown pig " + thrownHits.Count + " hits the wolf: wolf HP gauge " + Gauge(S.wolfGauge) + ", wolf " + S.wolfFsm.ActiveStateName
					+ ", pig " + pig.GetComponent<PlayMakerFSM>().ActiveStateName + ", herd " + FriendPig.GetJoinPigCount() + ", pig gauge " + Gauge(S.pigGauge));
				pig.GetComponent<PlayMakerFSM>().SendEvent("FINISHED"); // attack's actions are done
			}
		}
	}

	static void Say(string line) { Console.WriteLine(line); }
	static GameController Controller() { return S.controller.GetComponent<GameController>(); }
	static string Gauge(GameObject go) { return go.GetComponent<UIProgressBar>().value.ToString("0.00"); }
	static string Texts() { return string.Join(", ", S.textDrama.transform.Cast<Transform>().Select(t => t.name)); }
	static string Sound() { var clip = S.soundManager.GetComponent<AudioSource>().clip; return clip == null ? "none" : clip.name; }

	static int InState(string state)
	{
		return GameObject.FindGameObjectsWithTag("friend_pig").Count(p => p.GetComponent<PlayMakerFSM>().ActiveStateName == state);
	}

	static string HerdSigns()
	{
		var t = S.pigGauge.transform;
		return (t.Find("attackable_animation(Clone)") != null ? ", attack sign" : "") + (t.Find("gauge_pig_inside_max").gameObject.activeSelf ? ", gauge full" : "")
			+ (S.leader.GetComponentInChildren<SkeletonAnimation>().Playing == "run_attackable" ? ", leader attackable" : "");
	}

	static string Stages()
	{
		var shown = new[] { "locked_center", "unlocked_center", "smoke_center", "locked_right", "unlocked_right", "endless_stage" }.Where(t => S.select[t].activeSelf);
		var buttons = S.select["stages"].GetComponentsInChildren<UIButton>();
		return "active [" + string.Join(", ", shown) + "], buttons enabled " + buttons.Count(b => b.enabled) + "/" + buttons.Length;
	}
}
