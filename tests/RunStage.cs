/*
 * Builds the run-stage pieces the tests share: a controller machine that waits in setup, the
 * clock, the herd with its gauge, cage and friend-pig pool, the leader, wolves with attack
 * patterns and launchers, text dramas and splines. Builders store their main objects in protected
 * fields, so later helpers depend on earlier ones: Pig needs Herd's pool and prefab, and Join also
 * needs Leader. Tests wrap building in Scene, which runs one frame and then sends READY so the
 * controller moves into the state it was built for.
 */
using System.Collections.Generic;
using System.Linq;
using DaikonForge.Tween;
using PathologicalGames;
using UnityEngine;

// Pieces of a run stage as its scene and prefabs hold them; a test builds only those its job touches.
public abstract class RunStage : SceneTest
{
	/// <summary>
	/// With three pigs as the cap, each joined pig is a third of the gauge. The herd tests expect
	/// thresholds 2 and 3 to mark the herd becoming attackable and then full.
	/// </summary>
	protected Setting setting = new Setting { maxCountFriendPig = 3, countFriendPigThreashould = new List<int> { 2, 3 } };
	protected PlayMakerFSM gc;
	protected GameObject pigs, gauge, spawn, pigPrefab, leader, wolf;

	/// <summary>
	/// Clip names handed to Sound; tests check which of them played last.
	/// </summary>
	protected static readonly string[] Clips = { "cb_se_bjump", "cb_se_getsb_1", "cb_se_attack2", "cb_se_bwin", "cb_se_gameovereat" };

	/// <summary>
	/// Gives a child a renderer and a skeleton animation, so Anim can read the clip it is playing.
	/// </summary>
	protected static GameObject Sprite(string name, GameObject parent)
	{
		var s = Obj(name, null, parent);
		Add<MeshRenderer>(s);
		Add<SkeletonAnimation>(s);
		return s;
	}

	protected static string Anim(GameObject go, string child = "sprite") { return go.transform.Find(child).GetComponent<SkeletonAnimation>().Playing; }
	protected static bool Shown(string name) { return GameObject.Find(name + "(Clone)") != null; }
	protected static PlayMakerFSM FsmOf(Component c) { return c.GetComponent<PlayMakerFSM>(); }
	protected static float Bar(GameObject go) { return go.GetComponent<UIProgressBar>().value; }

	/// <summary>
	/// Starts the controller machine in setup with any extra transitions and adds setup READY to
	/// the wanted state. It also attaches GameController with stageIndex 1, which J8 expects to be
	/// saved as currentClearNum on a clear.
	/// </summary>
	protected GameController Ctrl(string state, params string[] transitions)
	{
		var go = Obj("controller", "GameController");
		gc = Fsm(go, "setup", transitions);
		gc.Fsm.AddTransition("setup", "READY", state);
		return Add<GameController>(go, "setting", setting, "stageIndex", 1);
	}

	// Builds the scene and runs its first frame; the controller then goes from setup to the state asked for.
	protected void Scene(System.Action build)
	{
		PlayerLoop.Build(build);
		PlayerLoop.Frame();
		// READY goes out only after the first frame, so anything that runs on that frame still
		// sees the controller in setup. gc is null when no controller machine was built.
		if (gc != null) { gc.SendEvent("READY"); }
	}

	// The clock hand (tagged clock) under its display root, kept across loads.
	protected static PlayMakerFSM Clock(int restTime)
	{
		var root = Obj("clock_root");
		// Any state goes to begin on START_TIMER, forward on GO, backward on BACK and idle on
		// RUN_END. The root, not the hand, is the object kept across loads.
		var fsm = Fsm(Obj("hand", "clock", root), "idle", "* START_TIMER begin", "* GO forward", "* BACK backward", "* RUN_END idle");
		Add<GameClock>(fsm.gameObject, "restTime", restTime);
		Add<MonoBehaviourEx>(fsm.gameObject);
		Object.DontDestroyOnLoad(root);
		return fsm;
	}

	protected void Herd()
	{
		// Herd sets the fields pigs, spawn, gauge and pigPrefab. Join expects joined pigs to land
		// at spawn's position, (-3,1,0).
		pigs = Obj("pigs", "pigs");
		Add<ColorAnimator>(pigs);
		Add<PigCage>(Obj("cage", "pig_cage"));
		spawn = Obj("spawn", "spawn_in_cage");
		spawn.transform.position = new Vector3(-3, 1, 0);
		gauge = Obj("gauge", "pig_gauge");
		Obj("gauge_pig_inside_max", null, gauge);
		Add<UIProgressBar>(gauge);
		Add<PigGauge>(gauge, "setting", setting, "attackableAnimationPrefab", PlayerLoop.Prefab("attackable"));
		// The pool name has to match the key Pig looks up in PoolManager.Pools.
		Add<SpawnPool>(Obj("pool"), "poolName", "friend_pig_pool");
		pigPrefab = PlayerLoop.Prefab("friend_pig", go =>
		{
			go.tag = "friend_pig";
			// Friend-pig states: stay, join, run_left_without_join when denied, run_left on TURN,
			// throw, attack after a wolf hit, after_attack, pig_was_bite and jump.
			Fsm(go, "stay", "stay TRIGGER_ENTER_LEADER_PIG join", "join DENY_JOIN run_left_without_join", "* TURN run_left", "* START_THROW throw",
				"throw TRIGGER_ENTER_WOLF attack", "attack FINISHED after_attack", "* TRIGGER_ENTER_ATTACKWOLF pig_was_bite", "* JUMP jump");
			Add<BoxCollider2D>(go);
			Add<PhysicsLock2D>(go);
			Add<FriendPig>(go, "setting", setting, "jumpForce", new Vector2(0, 300));
			foreach (var n in new[] { "sprite", "sprite_join", "max_effect" }) { Sprite(n, go); }
		});
	}

	/// <summary>
	/// Spawns at the origin from the herd's pool, so a despawned pig can be handed back again, as
	/// the bite test checks.
	/// </summary>
	protected FriendPig Pig() { return PoolManager.Pools["friend_pig_pool"].Spawn(pigPrefab, Vector3.zero, Quaternion.identity).GetComponent<FriendPig>(); }

	// Friend pigs that run into the leader.
	protected List<FriendPig> Join(int count)
	{
		// Each pig is spawned first and then touched by the leader's collider, so Leader must be
		// built before Join is called.
		var list = Enumerable.Range(0, count).Select(i => Pig()).ToList();
		list.ForEach(p => p.OnTriggerEnter2D(leader.collider2D));
		return list;
	}

	protected LeaderPig Leader(params object[] fields)
	{
		leader = Obj("leader", "leader_pig");
		leader.layer = LayerMask.NameToLayer("LeaderPig");
		Sprite("sprite", leader);
		Fsm(leader, "run_right", "* JUMP jump", "* TURN run_left", "* TRIGGER_ENTER_WOLF pig_was_bite", "* LOSE lose", "* WIN win", "* START_BITE_DRAMA bite_drama");
		Add<Rigidbody2D>(leader);
		Add<BoxCollider2D>(leader);
		Add<Animator>(leader);
		Add<PhysicsLock2D>(leader);
		// Extra field pairs from the test follow the default setting and soundDelay pairs.
		return Add<LeaderPig>(leader, new object[] { "setting", setting, "soundDelay", 0.5f }.Concat(fields).ToArray());
	}

	protected T Wolf<T>(int maxHp, string grades, params object[] fields) where T : WolfBase
	{
		wolf = Obj("wolf", "wolf");
		wolf.layer = LayerMask.NameToLayer("Wolf");
		// grades is split on commas. "" gives one grade with no suffix, and ",2,3" gives "", "2"
		// and "3", so sprite_normal, sprite_normal2 and sprite_normal3 are all built.
		foreach (var g in grades.Split(','))
		{
			foreach (var n in new[] { "normal", "crying", "die", "smile" }) { Sprite("sprite_" + n + g, wolf); }
		}
		Fsm(wolf, "idle", "* START_ATTACK attack_next", "* SIGNAL_NEXT_ATTACK attack_next", "* FINISHED_ATTACK attack_finish_wait",
			"* FINISHED_ALL_ATTACK run_right", "* WOLF_DEAD dead", "* WIN win", "* LOSE lose", "* START_BITE_DRAMA bite_drama");
		Add<BoxCollider2D>(wolf);
		Add<UIProgressBar>(Obj("hp", "wolf_gauge"));
		// Every wolf gets damage 10 per hit, so a wolf with 100 hp shows 0.9 after one thrown pig.
		return Add<T>(wolf, new object[] { "maxHp", maxHp, "damage", 10, "setting", setting }.Concat(fields).ToArray());
	}

	protected Wolf Wolf(int maxHp, params WolfAttackPattern[] patterns)
	{
		// With no patterns given, the wolf gets a single pattern at rate 0.
		return Wolf<Wolf>(maxHp, "", "pattern", (patterns.Length > 0 ? patterns : new[] { Pattern(0) }).ToList());
	}

	protected static WolfAttackPattern Pattern(int rate, int count = 1)
	{
		// The sign prefab is named after the rate, for example sign80, so Shown tells tests which
		// pattern fired. Each pattern waits 1 s before attacking.
		return new WolfAttackPattern { gaugeRate = rate, attackDelay = 1, attackCount = count, wolfLauncher = Launcher("sign" + rate) };
	}

	// An attack launcher whose warning sign pops an attack wolf.
	protected static GameObject Launcher(string sign)
	{
		var attackWolf = PlayerLoop.Prefab("attack_wolf", go =>
		{
			go.tag = "attack_wolf";
			Sprite("sprite_normal", go);
			Sprite("sprite_crying", go);
			Add<WolfAttack>(go);
		});
		// Popped attack wolves start at (8,0,0).
		var detail = new WolfAttackDetail { attackWolfPrefab = attackWolf, wolfStartPosition = new Vector3(8, 0, 0) };
		return PlayerLoop.Prefab("launcher", go => Add<WolfAttackLauncher>(go,
			"details", new List<WolfAttackDetail> { detail }, "warningSignPrefab", PlayerLoop.Prefab(sign, s => Add<WarningSign>(s))));
	}

	protected static void Text(params string[] names)
	{
		// One text prefab per name sits under a text_drama-tagged object, so the clones appear
		// only when the drama asks for them.
		Add<TextDrama>(Obj("text", "text_drama"), "textPrefab", names.Select(n => PlayerLoop.Prefab(n)).ToArray());
	}

	protected static void Splines()
	{
		var root = Obj("splines", "special_attack_spline");
		foreach (var n in new[] { "special_attack_up", "special_attack_fall", "special_attack_back", "pig_eaten" })
		{
			// Four splines under the special_attack_spline root, each running from the origin to
			// (-5,3,0).
			Add<SplineObject>(Obj(n, null, root), "nodes", new List<Vector3> { Vector3.zero, new Vector3(-5, 3, 0) }).CalculateSpline();
		}
	}
}
