// What the stage-1 run scene, its prefabs and the select scene would hold, as far as the play-through
// touches them; art is blank, so a shown-only object has just the component its callers look up.
using System.Collections.Generic;
using DaikonForge.Tween;
using PathologicalGames;
using UnityEngine;

/// <summary>
/// Builds the stage-1 run scene and registers the select scene; the static fields hold the objects
/// Program drives and inspects, and stay null until BuildRun or the select scene's builder has run.
/// </summary>
public static class StageScene
{
	public static PlayMakerFSM controller, clock, leaderFsm, wolfFsm;
	public static GameObject leader, wolf, ground, pigGauge, wolfGauge, textDrama, curtain, soundManager;
	/// <summary>
	/// Filled by the select builder under each object's tag, plus "stages" and "unlock"; a later
	/// load of that scene overwrites the same keys.
	/// </summary>
	public static readonly Dictionary<string, GameObject> select = new Dictionary<string, GameObject>();

	/// <summary>
	/// Tag, layer and parent are applied only when given; the layer is looked up by its name.
	/// </summary>
	public static GameObject Obj(string name, string tag = null, GameObject parent = null, string layer = null)
	{
		var go = new GameObject(name);
		if (tag != null) { go.tag = tag; }
		if (layer != null) { go.layer = LayerMask.NameToLayer(layer); }
		if (parent != null) { go.transform.parent = parent.transform; }
		return go;
	}

	// A component with its serialized fields as name, value pairs.
	public static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		// Reuses a component of that type already on the object, so a repeated Add, or Fsm's
		// Add<PlayMakerFSM>, sets fields on the existing one instead of adding a second.
		var c = go.GetComponent<T>() ?? go.AddComponent<T>();
		// Fields come as name, value pairs; a trailing unpaired entry is ignored, so five entries
		// set two fields.
		for (int i = 0; i + 1 < fields.Length; i += 2) { PlayerLoop.Set(c, (string)fields[i], fields[i + 1]); }
		return c;
	}

	// A state machine graph: start state, then "from EVENT to" (from "*": any state).
	public static PlayMakerFSM Fsm(GameObject go, string start, params string[] transitions)
	{
		var fsm = Add<PlayMakerFSM>(go);
		fsm.Fsm.StartState = start;
		foreach (var t in transitions)
		{
			// Each transition splits on spaces into from, event and to, so state and event names
			// cannot contain spaces; "* RUN_END idle" becomes AddTransition(null, "RUN_END",
			// "idle").
			var p = t.Split(' ');
			fsm.Fsm.AddTransition(p[0] == "*" ? null : p[0], p[1], p[2]);
		}
		return fsm;
	}

	/// <summary>
	/// A prefab made with no setup, for objects that are only shown.
	/// </summary>
	static GameObject Shown(string name) { return PlayerLoop.Prefab(name); }

	public static void BuildRun(int groupSize)
	{
		// One Setting is shared by the pigs, gauge, leader, controller and wolf, so the thresholds
		// 5, 10 and 20 and the cap of 30 agree across all of them.
		var setting = new Setting { maxCountFriendPig = 30, countFriendPigThreashould = new List<int> { 5, 10, 20 }, timeToForward = 1, timeToBackward = 1, timeToStop = 1 };

		var friendPig = PlayerLoop.Prefab("friend_pig", go =>
		{
			go.tag = "friend_pig";
			Fsm(go, "stay", "stay TRIGGER_ENTER_LEADER_PIG join", "join DENY_JOIN run_left_without_join", "join COLLISION_ENTER_GROUND run_right",
				"run_right BACKWARD run_left", "run_left START_THROW throw", "throw TRIGGER_ENTER_WOLF attack", "attack FINISHED after_attack");
			Add<FriendPig>(go, "setting", setting, "jumpForce", new Vector2(0, 300));
			Add<BoxCollider2D>(go);
			Add<PhysicsLock2D>(go);
			foreach (var part in new[] { "sprite", "sprite_join", "max_effect" })
			{
				var child = Obj(part, parent: go);
				Add<Renderer>(child);
				if (part != "max_effect") { Add<SkeletonAnimation>(child); }
			}
		});
		var forceJumper = PlayerLoop.Prefab("force_jumper", go => { go.layer = LayerMask.NameToLayer("ForceJumper"); Add<ForceJumper>(go); });
		var specialAttack = PlayerLoop.Prefab("special_attack", go => { Add<SpecialAttack>(go); Add<BoxCollider2D>(go); });
		var readyGo = PlayerLoop.Prefab("ready_go", go => Add<TextDramaEventHandler>(go));

		// The controller's graph: start_drama waits for FINISHED_DRAMA, and both the wolf-dead
		// path and the time-up path end in level_end.
		controller = Fsm(Obj("game_controller", "GameController"), "setup",
			"setup FINISHED start_drama", "start_drama FINISHED_DRAMA play_forward", "pig_jump FINISHED play_forward",
			"play_forward SWIPE_BACK backward_check", "backward_check BACKWARD_START play_backward", "backward_check FINISHED play_forward",
			"play_backward WOLF_DEAD wolf_dead_drama", "play_backward BACKWARD_FINISHED play_forward", "wolf_dead_drama FINISHED_DRAMA level_end",
			"play_forward TIME_UP time_up", "time_up FINISHED time_up_drama", "time_up_drama FINISHED_DRAMA level_end");
		Add<GameController>(controller.gameObject, "setting", setting, "stageIndex", 1, "clearDramaSecond", 2f, "startDelay", 0.5f);

		curtain = Obj("curtain", "curtain");
		Add<Curtain>(curtain);
		soundManager = Obj("sound_manager", "sound_manager");
		var clips = new List<AudioClip>();
		foreach (var clip in new[] { "cb_se_bjump", "cb_se_bwin", "cb_se_attack2", "cb_se_stageunlock" }) { clips.Add(new AudioClip { name = clip }); }
		Add<SEManager>(soundManager, "sounds", clips);
		Add<DoNotDestroy>(soundManager);
		Add<PauseManager>(Obj("pause_manager", "pause_manager"));

		// The clock sits under clock_root; "* RUN_END idle" lets it return to idle from any state.
		clock = Fsm(Obj("clock", "clock", Obj("clock_root")), "idle",
			"idle START_TIMER begin", "begin FORWARD forward", "backward FORWARD forward", "forward BACKWARD backward", "* RUN_END idle");
		Add<GameClock>(clock.gameObject, "restTime", 20);
		Add<MonoBehaviourEx>(clock.gameObject);

		textDrama = Obj("text_drama", "text_drama");
		// The ready_go prefab carries the TextDramaEventHandler that Program messages to end the
		// opening text.
		Add<TextDrama>(textDrama, "textPrefab", new[] { readyGo, Shown("ui_run_game_clear"), Shown("ui_run_game_timeup") });

		pigGauge = Obj("pig_gauge", "pig_gauge");
		Add<UIProgressBar>(pigGauge);
		Add<PigGauge>(pigGauge, "setting", setting, "attackableAnimationPrefab", Shown("attackable_animation"));
		// Program reads this child's activeSelf to report a full gauge.
		Obj("gauge_pig_inside_max", parent: pigGauge);
		wolfGauge = Obj("wolf_gauge", "wolf_gauge");
		Add<UIProgressBar>(wolfGauge);

		var pigs = Obj("pigs", "pigs");
		Add<ColorAnimator>(pigs);
		leader = Obj("leader_pig", "leader_pig", pigs, "LeaderPig");
		Add<SkeletonAnimation>(Obj("sprite", parent: leader));
		leaderFsm = Fsm(leader, "run_right", "run_right JUMP jump", "jump COLLISION_ENTER_GROUND run_right", "run_right BACKWARD run_left", "run_left FORWARD run_right",
			"* WIN win", "* LOSE lose", "* TIME_UP timeup");
		Add<LeaderPig>(leader, "jumpForce", new Vector2(0, 400), "maxJumpCount", 1, "forceJumperPrefab", forceJumper, "setting", setting, "specialAttack", specialAttack);
		Add<Animator>(leader);
		Add<Rigidbody2D>(leader);
		Add<BoxCollider2D>(leader);
		Add<PhysicsLock2D>(leader);
		Add<PigCage>(Obj("pig_cage", "pig_cage", pigs));
		Obj("spawn_in_cage", "spawn_in_cage", pigs).transform.position = new Vector3(1, 1, 0);

		Add<SpawnPool>(Obj("friend_pig_pool"), "poolName", "friend_pig_pool");
		var group = Obj("friend_pig_group");
		// The group sits at x 30 and the wolf at x -6; Program makes the leader touch its pigs in
		// order of x.
		group.transform.position = new Vector3(30, 0, 0);
		Add<FriendPigGroup>(group, "size", groupSize, "friendPigPrefab", friendPig);

		wolf = Obj("wolf", "wolf", layer: "Wolf");
		wolf.transform.position = new Vector3(-6, 0, 0);
		foreach (var sprite in new[] { "sprite_normal", "sprite_crying", "sprite_die", "sprite_smile" })
		{
			var child = Obj(sprite, parent: wolf);
			Add<Renderer>(child);
			Add<SkeletonAnimation>(child);
		}
		wolfFsm = Fsm(wolf, "idle", "idle FORWARD run_right", "run_right BACKWARD backward", "backward FORWARD run_right", "* WOLF_DEAD dead", "* WIN win", "* LOSE lose");
		var pattern = new WolfAttackPattern { gaugeRate = 0, attackDelay = 3, attackCount = 1 };
		// maxHp 100 and damage 10 mean ten thrown-pig hits kill the wolf; the first hit takes HP
		// to 90 and the gauge to 0.90. runPosition equals the start position, so _RunMove leaves
		// the wolf where it stands.
		Add<Wolf>(wolf, "maxHp", 100, "damage", 10, "cryingTime", 0.3f, "setting", setting, "runPosition", new Vector2(-6, 0), "runMoveTime", 1f,
			"pattern", new List<WolfAttackPattern> { pattern });
		Add<BoxCollider2D>(wolf);

		var splines = Obj("special_attack_spline", "special_attack_spline");
		// Three paths for the special attack: up from the origin to y 4, down to the wolf at (-6,
		// 0, 0), and back to the origin.
		var paths = new[] { new[] { Vector3.zero, new Vector3(0, 4, 0) }, new[] { new Vector3(0, 4, 0), new Vector3(-6, 0, 0) }, new[] { new Vector3(-6, 0, 0), Vector3.zero } };
		var names = new[] { "special_attack_up", "special_attack_fall", "special_attack_back" };
		for (int i = 0; i < 3; i++)
		{
			var spline = Add<SplineObject>(Obj(names[i], parent: splines));
			foreach (var node in paths[i]) { spline.AddNode(node); }
			spline.CalculateSpline();
		}
		// No tag: Program passes this object as the other side of each ground contact.
		ground = Obj("ground", layer: "Ground");
	}

	public static void RegisterSelect()
	{
		// The builder runs when the select scene loads, not here.
		PlayerLoop.RegisterScene("select", () =>
		{
			var stages = Obj("stages", "stage_ui");
			Add<UIButton>(Obj("stage_1", parent: stages));
			foreach (var tag in new[] { "locked_center", "unlocked_center", "smoke_center", "locked_right", "unlocked_right", "smoke_right", "endless_stage" })
			{
				select[tag] = Obj(tag, tag, stages);
			}
			// Only stage_1 and the two unlocked markers carry a UIButton, so the Stages report
			// counts out of three.
			Add<UIButton>(select["unlocked_center"]);
			Add<UIButton>(select["unlocked_right"]);
			Add<OffButton>(stages, "stageRoot", stages);
			select["stages"] = stages;
			select["unlock"] = Obj("stage_unlock_manager");
			Add<AudioSource>(select["unlock"]);
			Add<StageUnlockManager>(select["unlock"], "delay", 0.5f);
		});
	}
}
