/*
 * Tests run-stage behaviour on scenes built from the shared run-stage pieces: stage start, the
 * clock, joining, golden pigs, jumps, throwing the herd, the special attack, wolf attack rounds,
 * losing by a bite or time-up, leaving a stage, and endless grades and results. Each test builds
 * inside Scene and then moves the machines with SendEvent, SetState or broadcast events. Time is
 * advanced with PlayerLoop.Run, and the tests check state names, gauge values, played clips and
 * which clones exist. Most pairs of Run calls straddle a delay, so they show when something
 * happens and not only that it happens.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RunStageTests : RunStage
{
	[Fact]
	public void J1_StageStartOpensTheCurtainStartsTheClockAndShowsReadyGo()
	{
		PlayMakerFSM clock = null;
		GameObject curtain = null;
		Scene(() =>
		{
			// The controller stays in setup, yet the curtain opens and the clock moves to begin.
			Ctrl("setup");
			curtain = Add<Curtain>(Obj("curtain", "curtain")).gameObject;
			clock = Fsm(Obj("clock", "clock"), "idle", "idle START_TIMER begin");
			Text("ready_go");
		});
		Assert.True(curtain.GetComponent<Animator>().GetBool("IsOpen"));
		Assert.Equal("begin", clock.ActiveStateName);
		// Entering start_drama puts the ready_go clone under the text drama and logs stage index
		// 1.
		gc.SetState("start_drama");
		Assert.Equal("text", GameObject.Find("ready_go(Clone)").transform.parent.name);
		Assert.True(Logged("Flurry start_drama stage_index=1"));
	}

	[Fact]
	public void J2_ClockTurnsWarnsTimesUpStopsAndResetsOnLoad()
	{
		PlayMakerFSM clock = null;
		Scene(() =>
		{
			gc = Fsm(Obj("controller", "GameController"), "play_forward", "play_forward TIME_UP time_up");
			Text("ui_run_game_timeup");
			clock = Clock(10);
		});
		var hand = clock.gameObject;
		// Ten seconds gives 36° per second. After 2.5 s the hand shows two whole steps, 360 - 72,
		// so it turns only in whole seconds.
		clock.SendEvent("START_TIMER");
		clock.SendEvent("GO");
		PlayerLoop.Run(2.5f);
		Assert.Equal(360 - 72, hand.transform.eulerAngles.z, 2);
		Assert.False(Shown("ui_run_game_timeup"));
		// The time-up warning appears between 2.5 s and 5.5 s of forward time.
		PlayerLoop.Run(3f);
		Assert.True(Shown("ui_run_game_timeup"));
		// Going back for 2 s leaves the hand at 180°, the five steps reached at 5.5 s forward.
		clock.SendEvent("BACK");
		PlayerLoop.Run(2f);
		Assert.Equal(180, hand.transform.eulerAngles.z, 2);
		clock.SendEvent("GO");
		// Forward time totals 10.4 s here and then 11.6 s. The two values straddle the first
		// TIME_UP, which the later clock test places one second after the end.
		PlayerLoop.Run(4.9f);
		Assert.Equal("play_forward", gc.ActiveStateName);
		PlayerLoop.Run(1.2f);
		Assert.Equal("time_up", gc.ActiveStateName);
		// Loading run_endless hides the kept root, returns the hand to idle and resets it to 0°.
		Application.LoadLevel("run_endless");
		Assert.False(hand.transform.parent.gameObject.activeSelf);
		Assert.Equal("idle", clock.ActiveStateName);
		Assert.Equal(0, hand.transform.eulerAngles.z, 2);
	}

	[Fact]
	public void J3_PigTouchingLeaderJoinsTheHerd()
	{
		GameObject cage = null;
		Scene(() =>
		{
			Ctrl("play_forward");
			Herd();
			Leader();
			cage = GameObject.FindWithTag("pig_cage");
		});
		var pig = Join(1)[0];
		Assert.Equal("join", FsmOf(pig).ActiveStateName);
		Assert.True(pig.IsJoined());
		Assert.Equal(spawn.transform.position, pig.transform.position);
		Assert.Same(pigs.transform, pig.transform.parent);
		Assert.Equal(0.7f * Mathf.Sqrt(50), cage.transform.localScale.x, 4);
		// One pig out of a cap of three puts the gauge at 1/3.
		Assert.Equal(1f / 3, Bar(gauge), 4);
		Assert.Equal("run_away", Anim(pig.gameObject, "sprite_join"));
	}

	[Fact]
	public void J4_GoldenPigFillsTheHerdFromThePool()
	{
		SEManager se = null;
		GoldenPig golden = null;
		Scene(() =>
		{
			Ctrl("play_forward");
			Herd();
			Add<Spawner>(spawn, "pigPrefab", pigPrefab);
			Leader();
			se = Sound(Clips);
			golden = Add<GoldenPig>(Obj("golden"), "effectPrefab", PlayerLoop.Prefab("effect"));
		});
		Join(1);
		// With one pig already joined, the golden pig fills the herd to the cap of 3 and the gauge
		// to 1. It shows its effect, plays the get sound and is destroyed a frame later.
		golden.OnTriggerEnter2D(leader.collider2D);
		Assert.Equal(3, FriendPig.GetJoinPigCount());
		Assert.Equal(3, pigs.GetComponentsInChildren<FriendPig>().Length);
		Assert.Equal(1f, Bar(gauge));
		Assert.True(Shown("effect"));
		Assert.Equal("cb_se_getsb_1", Played(se));
		PlayerLoop.Frame();
		Assert.False(golden);
	}

	[Fact]
	public void J5_LeaderJumpsAndItsJumperMakesEachFriendPigJumpOnce()
	{
		SEManager se = null;
		Scene(() =>
		{
			Herd();
			se = Sound(Clips);
			Leader("maxJumpCount", 2, "jumpForce", new Vector2(0, 500), "forceJumperPrefab", PlayerLoop.Prefab("jumper", go =>
			{
				go.layer = LayerMask.NameToLayer("ForceJumper");
				Fsm(go, "forward");
				Add<BoxCollider2D>(go);
				Add<ForceJumper>(go, "speedForward", new Vector2(10, 0));
				Add<MonoBehaviourEx>(go);
			}));
		});
		// JUMP lifts the leader, switches its layer to LeaderPigOnJump and spawns a jumper.
		FsmOf(leader.transform).SendEvent("JUMP");
		Assert.True(leader.rigidbody2D.velocity.y > 0);
		Assert.Equal("LeaderPigOnJump", LayerMask.LayerToName(leader.layer));
		Assert.Equal("cb_se_bjump", Played(se));
		var jumper = GameObject.Find("jumper(Clone)");
		PlayerLoop.Run(0.1f);
		// Moving at speed 10 for 0.1 s puts the jumper about 1 ahead of the leader.
		Assert.Equal(1f, jumper.transform.position.x - leader.transform.position.x, 1);
		var pig = Pig();
		pig.OnTriggerEnter2D(jumper.collider2D);
		Assert.True(pig.rigidbody2D.velocity.y > 0);
		Assert.Equal("FriendPigOnJump", LayerMask.LayerToName(pig.gameObject.layer));
		pig.rigidbody2D.velocity = Vector2.zero;
		// A second touch from the same jumper leaves the velocity at zero, so a pig jumps only
		// once per jumper.
		pig.OnTriggerEnter2D(jumper.collider2D);
		Assert.Equal(Vector2.zero, pig.rigidbody2D.velocity);
		// The leader's layer is back to LeaderPig by 1.2 s.
		PlayerLoop.Run(1.2f);
		Assert.Equal("LeaderPig", LayerMask.LayerToName(leader.layer));
	}

	[Fact]
	public void J6_TurnedHerdIsThrownAtTheWolfUntilNoneIsLeft()
	{
		Scene(() =>
		{
			Ctrl("play_forward", "backward_check BACKWARD_START play_backward", "play_backward BACKWARD_FINISHED play_forward");
			Herd();
			Leader();
			Wolf(100);
			wolf.transform.position = new Vector3(-6, 0, 0);
		});
		var herd = Join(2);
		// Two joined pigs reach the first threshold, so the check passes straight to
		// play_backward.
		gc.SetState("backward_check");
		Assert.Equal("play_backward", gc.ActiveStateName);
		PlayMakerFSM.BroadcastEvent("TURN");
		// Throwing starts between 2.9 s and 3.3 s after TURN and empties the herd gauge.
		PlayerLoop.Run(2.9f);
		Assert.DoesNotContain(herd, p => p.IsThrown());
		PlayerLoop.Run(0.4f);
		Assert.All(herd, p => Assert.True(p.IsThrown()));
		Assert.Equal(0f, Bar(gauge), 4);
		var pig = herd[0];
		// A wolf with 100 hp takes 10 damage, so its gauge reads 0.9.
		pig.OnTriggerEnter2D(wolf.collider2D);
		wolf.GetComponent<Wolf>().OnTriggerEnter2D(pig.collider2D);
		Assert.Equal(0.9f, Bar(GameObject.FindWithTag("wolf_gauge")), 4);
		// A positive product means the pig moves away from the wolf after the hit.
		Assert.True((pig.transform.position.x - wolf.transform.position.x) * pig.rigidbody2D.velocity.x > 0);
		FsmOf(pig).SendEvent("FINISHED");
		// The backward phase ends by 3.1 s, and 2 s later every thrown pig is inactive.
		PlayerLoop.Run(3.1f);
		Assert.Equal("play_forward", gc.ActiveStateName);
		PlayerLoop.Run(2f);
		Assert.All(herd, p => Assert.False(p.gameObject.activeSelf));
	}

	[Fact]
	public void J7_SpecialAttackCarriesTheHerdOntoTheWolfAndScattersIt()
	{
		SEManager se = null;
		// Three thresholds and three joined pigs reach the last threshold. Here that is expected
		// to launch the special attack rather than a throw.
		setting.countFriendPigThreashould = new List<int> { 1, 2, 3 };
		Scene(() =>
		{
			Ctrl("play_backward", "play_backward BACKWARD_FINISHED play_forward");
			Herd();
			Leader("specialAttack", PlayerLoop.Prefab("special_attack", go => { Add<BoxCollider2D>(go); Add<SpecialAttack>(go); }));
			Wolf(1000);
			Splines();
			se = Sound(Clips);
		});
		var herd = Join(3);
		PlayMakerFSM.BroadcastEvent("TURN");
		// By 3.1 s the special-attack clone carries the leader and the herd, and the attack sound
		// has played.
		PlayerLoop.Run(3.1f);
		var attack = GameObject.Find("special_attack(Clone)");
		Assert.Same(attack.transform, leader.transform.parent);
		Assert.All(herd, p => Assert.Same(attack.transform, p.transform.parent));
		Assert.Equal("cb_se_attack2", Played(se));
		// Three seconds later the wolf's gauge is at 0.9, the pigs are gone, the leader is back
		// under pigs and the clone is destroyed.
		PlayerLoop.Run(3f);
		Assert.Equal(0.9f, Bar(GameObject.FindWithTag("wolf_gauge")), 4);
		Assert.All(herd, p => Assert.False(p.gameObject.activeSelf));
		Assert.Equal(0f, Bar(gauge));
		Assert.Same(pigs.transform, leader.transform.parent);
		Assert.Equal("play_forward", gc.ActiveStateName);
		Assert.False(attack);
	}

	/// <summary>
	/// Sends a sign clone's pop message, runs a frame and returns the last object tagged
	/// attack_wolf.
	/// </summary>
	GameObject Pop(string sign)
	{
		GameObject.Find(sign + "(Clone)").SendMessage("_SendWolfPopSignal");
		PlayerLoop.Frame();
		return GameObject.FindGameObjectsWithTag("attack_wolf").Last();
	}

	[Fact]
	public void J8_WolfAttacksInRoundsUntilAThrownPigKillsItAndTheStageIsWon()
	{
		SEManager se = null;
		PlayMakerFSM clock = null;
		Scene(() =>
		{
			// clearDramaSecond is 1, so the win sound and level_end come a little over a second
			// after the clear.
			PlayerLoop.Set(Ctrl("play_forward", "play_forward WOLF_DEAD wolf_dead_drama", "wolf_dead_drama FINISHED_DRAMA level_end"), "clearDramaSecond", 1f);
			Herd();
			Leader();
			se = Sound(Clips);
			Text("ui_run_game_clear");
			clock = Fsm(Obj("clock", "clock"), "forward", "* RUN_END idle");
			Wolf(10, Pattern(0, 2));
		});
		Assert.Equal(1f, Bar(GameObject.FindWithTag("wolf_gauge")));
		var wf = FsmOf(wolf.transform);
		wf.SetState("run_right");
		// The pattern's one-second attack delay means no sign at 0.9 s and a sign by 1.1 s.
		PlayerLoop.Run(0.9f);
		Assert.False(Shown("sign0"));
		PlayerLoop.Run(0.2f);
		// attackCount 2 needs two pops. The wolf waits in attack_finish_wait until both wolves
		// have finished, then runs right again.
		var first = Pop("sign0");
		first.SendMessage("_SendNextSignal");
		var second = Pop("sign0");
		first.SendMessage("_FinishAttack");
		Assert.Equal("attack_finish_wait", wf.ActiveStateName);
		second.SendMessage("_FinishAttack");
		Assert.Equal("run_right", wf.ActiveStateName);
		var pig = Pig();
		FsmOf(pig).SetState("throw");
		// One thrown pig at 10 damage kills a 10-hp wolf, which starts the clear drama.
		wolf.GetComponent<Wolf>().OnTriggerEnter2D(pig.collider2D);
		Assert.Equal("wolf_dead_drama", gc.ActiveStateName);
		PlayerLoop.Frame();
		Assert.True(Shown("ui_run_game_clear"));
		Assert.Equal("idle", clock.ActiveStateName);
		Assert.Equal("victory", Anim(leader));
		// The clear stores the controller's stageIndex of 1 as currentClearNum.
		Assert.Equal(1, PlayerPrefs.GetInt("currentClearNum"));
		PlayerLoop.Run(1.1f);
		Assert.Equal("cb_se_bwin", Played(se));
		Assert.Equal("level_end", gc.ActiveStateName);
	}

	[Fact]
	public void J9_BittenLeaderSlowsTimeLosesAndPlaysTheBiteDrama()
	{
		SEManager se = null;
		PlayMakerFSM clock = null;
		Scene(() =>
		{
			Ctrl("play_forward", "play_forward PIG_WAS_BITE pig_was_bite_drama", "* FINISHED_DRAMA level_end");
			Leader("eatPrefab", PlayerLoop.Prefab("eaten", go => Add<PigEatenAnimation>(go, "delay", 0.1f)));
			Wolf(100);
			PlayerLoop.Set(wolf.GetComponent<Wolf>(), "biteDramaWolf", PlayerLoop.Prefab("drama_wolf", go => Add<GameOverWolf>(go)));
			Add<PauseManager>(Obj("pause", "pause_manager"));
			clock = Fsm(Obj("clock", "clock"), "forward", "* RUN_END idle");
			se = Sound(Clips);
			Splines();
			Text("ui_run_game_over");
		});
		// A bite drops time to 0.2 at once, moves the controller to the bite drama, idles the
		// clock and sends the wolf to lose. Normal speed is back by 1.6 s.
		leader.GetComponent<LeaderPig>().OnTriggerEnter2D(wolf.collider2D);
		Assert.Equal(0.2f, Time.timeScale);
		Assert.Equal("pig_was_bite_drama", gc.ActiveStateName);
		Assert.Equal("idle", clock.ActiveStateName);
		Assert.Equal("lose", FsmOf(wolf.transform).ActiveStateName);
		PlayerLoop.Run(1.6f);
		Assert.Equal(1f, Time.timeScale);
		Assert.False(Shown("drama_wolf"));
		// The drama wolf appears between 1.6 s and 2.4 s, hiding the leader's sprite and showing
		// the eaten animation. That animation's 0.1 s delay ends within the next second.
		PlayerLoop.Run(0.8f);
		var drama = GameObject.Find("drama_wolf(Clone)");
		Assert.False(leader.transform.Find("sprite").renderer.enabled);
		Assert.True(Shown("eaten"));
		PlayerLoop.Run(1f);
		Assert.False(Shown("eaten"));
		drama.SendMessage("_Eat");
		Assert.Equal("cb_se_gameovereat", Played(se));
		drama.SendMessage("_InstantiateGameOverDrama");
		Assert.True(Shown("ui_run_game_over"));
		// The game-over text ends the drama between 2.4 s and 2.6 s after it is made.
		PlayerLoop.Run(2.4f);
		Assert.Equal("pig_was_bite_drama", gc.ActiveStateName);
		PlayerLoop.Run(0.2f);
		Assert.Equal("level_end", gc.ActiveStateName);
	}

	[Fact]
	public void J10_TimeUpStopsTheClockLosesAndFinishesTheDrama()
	{
		GameController controller = null;
		PlayMakerFSM clock = null, lead = null, other = null;
		Scene(() =>
		{
			controller = Ctrl("play_forward", "play_forward TIME_UP time_up", "time_up DRAMA time_up_drama", "time_up_drama FINISHED_DRAMA level_end");
			clock = Fsm(Obj("clock", "clock"), "forward", "* RUN_END idle");
			lead = Fsm(Obj("leader", "leader_pig"), "run_right", "* TIME_UP timeup");
			other = Fsm(Obj("wolf"), "run_right", "* LOSE lose");
		});
		Assert.False(controller.IsTimeUp());
		gc.SendEvent("TIME_UP");
		Assert.True(controller.IsTimeUp());
		// DRAMA idles the clock, sends the leader to timeup and the wolf to lose. The drama ends
		// between 0.9 s and 1.1 s.
		gc.SendEvent("DRAMA");
		Assert.Equal("idle", clock.ActiveStateName);
		Assert.Equal("timeup", lead.ActiveStateName);
		Assert.Equal("lose", other.ActiveStateName);
		PlayerLoop.Run(0.9f);
		Assert.Equal("time_up_drama", gc.ActiveStateName);
		PlayerLoop.Run(0.2f);
		Assert.Equal("level_end", gc.ActiveStateName);
	}

	[Fact]
	public void J11_LeavingAStageShowsTheResultAnAdAndLoadsSelectBehindTheCurtain()
	{
		Animator curtain = null;
		GameObject mover = null;
		PlayerLoop.RegisterScene("endless_result", () => Obj("result"));
		Scene(() =>
		{
			Add<AdManager>(Ctrl("play_forward", "ad_check APPEAR_AD ad_appear").gameObject);
			curtain = Add<Curtain>(Obj("curtain", "curtain")).GetComponent<Animator>();
			mover = Obj("mover");
		});
		// result loads endless_result, whose builder makes the result object.
		gc.SetState("result");
		Assert.NotNull(GameObject.Find("result"));
		// ad_check passes straight to ad_appear and logs the interstitial request.
		gc.SetState("ad_check");
		Assert.Equal("ad_appear", gc.ActiveStateName);
		Assert.True(Logged("interstitial asked for"));
		iTween.MoveTo(mover, iTween.Hash("position", new Vector3(100, 0, 0), "time", 10f));
		// level_end stops running tweens between 0.6 s and 0.9 s and closes the curtain between
		// 0.9 s and 1.1 s. Select loads between 2.9 s and 3.1 s.
		gc.SetState("level_end");
		PlayerLoop.Run(0.6f);
		float x = mover.transform.position.x;
		PlayerLoop.Run(0.3f);
		Assert.Equal(x, mover.transform.position.x);
		Assert.False(curtain.GetBool("IsClose"));
		PlayerLoop.Run(0.2f);
		Assert.True(curtain.GetBool("IsClose"));
		PlayerLoop.Run(1.8f);
		Assert.Equal("", Application.loadedLevelName);
		PlayerLoop.Run(0.2f);
		Assert.Equal("select", Application.loadedLevelName);
	}

	[Fact]
	public void J12_BeatenEndlessWolfLeavesAndTheNextGradeAppears()
	{
		EndlessWolf endless = null;
		UILabel count = null;
		var textures = new List<Texture> { new Texture(), new Texture(), new Texture() };
		GameObject[] grounds = null;
		Scene(() =>
		{
			Ctrl("play_forward", "switch_wolf ON_COMPLETE play_forward");
			endless = Wolf<EndlessWolf>(1000, ",2,3");
			count = Add<UILabel>(Obj("count", null, Obj("panel", "wooden_panel")));
			grounds = new[] { Obj("front", "ground_front"), Obj("back", "ground") };
			foreach (var g in grounds) { Add<EndlessBackground>(g, "textures", textures); }
		});
		var wf = FsmOf(endless);
		// These added transitions stop the wolf machine in gone, so the controller can be switched
		// by hand.
		wf.Fsm.AddTransition("disappear_this_wolf", "ON_COMPLETE", "gone");
		wf.Fsm.AddTransition("gone", "APPEAR_NEXT_WOLF", "appear_next_wolf");
		wf.SetState("disappear_this_wolf");
		// Beating the first wolf sets the count to 1 and both grounds to textures[1].
		Assert.Equal("1", count.text);
		Assert.All(grounds, g => Assert.Same(textures[1], g.renderer.material.mainTexture));
		PlayerLoop.Run(2.1f);
		// By 2.1 s the departing wolf has reached x -50.
		Assert.Equal(-50f, wolf.transform.position.x, 3);
		Assert.Equal("gone", wf.ActiveStateName);
		gc.SetState("switch_wolf");
		Assert.Equal("play_forward", gc.ActiveStateName);
		Assert.Equal(1, endless.GetBeatNum());
		// The next wolf's maximum is 2100, so removing 1050 leaves 1 - 1050/2100 = 0.5.
		endless.AddHp(-1050);
		Assert.Equal(0.5f, Bar(GameObject.FindWithTag("wolf_gauge")), 4);
	}

	[Fact]
	public void ClockHandTurnsByFractionsWarnsOnceAndSendsTimeUpEachSecondPastTheEndWithTheHandAtOneTurn()
	{
		PlayMakerFSM clock = null;
		Scene(() =>
		{
			gc = Fsm(Obj("controller", "GameController"), "play_forward", "play_forward TIME_UP up1", "up1 TIME_UP up2");
			Text("ui_run_game_timeup");
			clock = Clock(7);
		});
		clock.SendEvent("START_TIMER");
		clock.SendEvent("GO");
		PlayerLoop.Run(1.5f);
		// Seven seconds gives steps of 360/7 degrees. After 1.5 s one whole step has passed.
		Assert.Equal(360 - 360f / 7, clock.transform.eulerAngles.z, 2);
		// 7.5 s is still play_forward, 8.5 s gives up1, and 9.5 s gives up2: one TIME_UP each
		// second past the end, with the hand at 0°.
		PlayerLoop.Run(6f);
		Assert.Equal("play_forward", gc.ActiveStateName);
		PlayerLoop.Run(1f);
		Assert.Equal("up1", gc.ActiveStateName);
		PlayerLoop.Run(1f);
		Assert.Equal("up2", gc.ActiveStateName);
		Assert.Equal(0, clock.transform.eulerAngles.z, 2);
		// Only one warning text was made.
		Assert.Equal(1, GameObject.FindWithTag("text_drama").transform.childCount);
	}

	[Theory]
	[InlineData(0, -1)]
	[InlineData(2, 0)]
	[InlineData(4, 1)]
	public void AttackLevelIsTheLastThresholdReachedByTheHerd(int joined, int level)
	{
		// With thresholds {1, 3}, the level is the index of the last threshold the herd reaches.
		// Zero pigs give -1 and no throw, 2 pigs give 0, and 4 pigs give 1.
		setting.maxCountFriendPig = 5;
		setting.countFriendPigThreashould = new List<int> { 1, 3 };
		LeaderPig lead = null;
		Scene(() =>
		{
			Ctrl("play_forward", "backward_check BACKWARD_START play_backward");
			Herd();
			lead = Leader();
			Wolf(100);
		});
		var herd = Join(joined);
		gc.SetState("backward_check");
		Assert.Equal(level < 0 ? "backward_check" : "play_backward", gc.ActiveStateName);
		PlayMakerFSM.BroadcastEvent("TURN");
		PlayerLoop.Run(3.2f);
		Assert.Equal(level, lead.GetAttackLevel());
		Assert.Equal(level >= 0, herd.Any(p => p.IsThrown()));
	}

	[Theory]
	[InlineData("play_forward", 3)]
	[InlineData("time_up", 0)]
	public void JoinIsDeniedAtTheCapAndOutsidePlay(string state, int joined)
	{
		Scene(() =>
		{
			Ctrl(state);
			Herd();
			Leader();
		});
		// At the cap of 3 in play, or at any count in time_up, one more pig is denied. The count
		// and the gauge stay at joined/3.
		Join(joined);
		var pig = Join(1)[0];
		Assert.Equal("run_left_without_join", FsmOf(pig).ActiveStateName);
		Assert.False(pig.IsJoined());
		Assert.Equal(joined, FriendPig.GetJoinPigCount());
		Assert.Equal(joined / 3f, Bar(gauge), 4);
	}

	[Fact]
	public void HerdTurnsAttackableAtTheFirstThresholdAndBlinksAtTheCap()
	{
		GameController controller = null;
		Scene(() =>
		{
			controller = Ctrl("play_forward");
			PlayerLoop.Set(controller, "swipeAnimationPrefab", PlayerLoop.Prefab("swipe"));
			Herd();
			Leader();
		});
		// One pig is not attackable. The second reaches threshold 2: every sprite plays
		// run_attackable and the swipe hint appears.
		var herd = Join(1);
		Assert.False(controller.IsAttackable());
		herd.AddRange(Join(1));
		Assert.True(controller.IsAttackable());
		Assert.All(herd, p => Assert.Equal("run_attackable", Anim(p.gameObject, "sprite_join")));
		Assert.Equal("run_attackable", Anim(leader));
		Assert.True(Shown("swipe"));
		// The third reaches the cap. The gauge shows one attackable clone, the inside-max marker
		// and max effects, and the pig colour flashes red and returns to white by 0.2 s.
		herd.AddRange(Join(1));
		Assert.Single(gauge.GetComponentsInChildren<Transform>(), t => t.name == "attackable(Clone)");
		Assert.True(gauge.transform.Find("gauge_pig_inside_max").gameObject.activeSelf);
		Assert.All(herd, p => Assert.True(p.transform.Find("max_effect").renderer.enabled));
		var color = herd[0].transform.Find("sprite_join").renderer.material;
		Assert.Equal(Color.red, color.color);
		PlayerLoop.Run(0.2f);
		Assert.Equal(Color.white, color.color);
	}

	[Theory]
	[InlineData(true, 1, "run_away")]
	[InlineData(false, 2, "run_attackable")]
	public void BittenPigFloatsAwayLowersTheGaugeOnlyIfJoinedAndComesBackAtRest(bool joined, int left, string look)
	{
		Scene(() =>
		{
			Ctrl("play_forward");
			Herd();
			Leader();
		});
		// Biting a joined pig drops the count from 2 to 1, under threshold 2, so the looks fall to
		// run_away. Biting an unjoined pig leaves both pigs joined and attackable.
		var herd = Join(2);
		var bitten = joined ? herd[0] : Pig();
		var attackWolf = Obj("attack_wolf");
		attackWolf.layer = LayerMask.NameToLayer("AttackWolf");
		bitten.OnTriggerEnter2D(Add<BoxCollider2D>(attackWolf));
		Assert.Equal(left, FriendPig.GetJoinPigCount());
		Assert.Equal(left / 3f, Bar(gauge), 4);
		Assert.Equal(look, Anim(herd[1].gameObject, "sprite_join"));
		Assert.Equal(look, Anim(leader));
		// At 1.4 s the bitten pig is still rising. It is gone by 1.6 s, and the next Pig call
		// hands back that same pig with zero velocity.
		PlayerLoop.Run(1.4f);
		Assert.Equal(!joined, Shown("attackable"));
		Assert.True(bitten.rigidbody2D.velocity.y > 0 && bitten.gameObject.activeSelf);
		PlayerLoop.Run(0.2f);
		Assert.False(bitten.gameObject.activeSelf);
		Assert.Same(bitten, Pig());
		Assert.Equal(Vector2.zero, bitten.rigidbody2D.velocity);
	}

	[Fact]
	public void JumpPastMaxJumpCountIsIgnoredUntilTheLeaderRunsRightAgain()
	{
		Scene(() =>
		{
			Sound(Clips);
			// With maxJumpCount 1 a second JUMP spawns no jumper. Only re-entering run_right
			// allows another one.
			Leader("maxJumpCount", 1, "forceJumperPrefab", PlayerLoop.Prefab("jumper", go => go.tag = "jumper"));
		});
		var fsm = FsmOf(leader.transform);
		fsm.SendEvent("JUMP");
		fsm.SendEvent("JUMP");
		Assert.Single(GameObject.FindGameObjectsWithTag("jumper"));
		fsm.SetState("run_right");
		fsm.SendEvent("JUMP");
		Assert.Equal(2, GameObject.FindGameObjectsWithTag("jumper").Length);
	}

	[Theory]
	[InlineData(0.9f, "sign80")]
	[InlineData(0.55f, "sign50")]
	[InlineData(0f, "sign0")]
	public void StageWolfPicksTheFirstPatternBelowThePigGauge(float value, string sign)
	{
		// Pattern rates are matched against the gauge as a percentage, taking the first one the
		// gauge reaches. 0.9 reaches 80, 0.55 reaches 50, and 0 reaches 0.
		Scene(() =>
		{
			Ctrl("play_forward");
			Add<UIProgressBar>(Obj("gauge", "pig_gauge")).value = value;
			Wolf(100, Pattern(80), Pattern(50), Pattern(0));
		});
		FsmOf(wolf.transform).SetState("run_right");
		PlayerLoop.Run(1.1f);
		Assert.True(Shown(sign));
	}

	static EndlessWolfAttackPattern Endless(int grade, int rate)
	{
		return new EndlessWolfAttackPattern { grade = grade, gaugeRate = rate, attackDelay = 1, attackCount = 1, wolfLauncher = Launcher("sign" + rate) };
	}

	[Theory]
	[InlineData(0, "sign0")]
	[InlineData(2, "sign50")]
	[InlineData(3, "sign80")]
	public void EndlessWolfPicksAPatternOfItsGradeByTheJoinedShare(int joined, string sign)
	{
		// The joined share of three picks a grade-1 pattern: 0 pigs gives 0, 2 pigs (about 67%)
		// gives 50, and 3 pigs gives 80. The grade-2 pattern at 100 is never chosen.
		Scene(() =>
		{
			Ctrl("play_forward");
			Herd();
			Leader();
			Wolf<EndlessWolf>(100, "", "pattern", new List<EndlessWolfAttackPattern> { Endless(1, 50), Endless(1, 0), Endless(1, 80), Endless(2, 100) });
		});
		Join(joined);
		FsmOf(wolf.transform).SetState("run_right");
		PlayerLoop.Run(1.1f);
		Assert.True(Shown(sign));
	}

	[Fact]
	public void EndlessGradesCycleWithHpByGradeAndLevelAndABiteDramaPerGrade()
	{
		EndlessWolf endless = null;
		Scene(() =>
		{
			Ctrl("play_forward");
			endless = Wolf<EndlessWolf>(1000, ",2,3", "biteDramaWolfList", new[] { "d0", "d1", "d2" }.Select(n => PlayerLoop.Prefab(n)).ToList());
		});
		var wf = FsmOf(endless);
		// The expected values for each appearance: maximum hp, the smile sprite suffix on losing,
		// and the bite-drama prefab made. The drama is destroyed each round so Shown can check the
		// next one.
		int[] hp = { 2100, 2650, 2100, 3200 };
		string[] grade = { "2", "3", "", "2" }, drama = { "d2", "d0", "d1", "d2" };
		for (int i = 0; i < 4; i++)
		{
			wf.SetState("appear_next_wolf");
			endless.AddHp(-1000);
			Assert.Equal(1 - 1000f / hp[i], Bar(GameObject.FindWithTag("wolf_gauge")), 4);
			wf.SetState("lose");
			Assert.True(wolf.transform.Find("sprite_smile" + grade[i]).gameObject.activeSelf);
			wf.SetState("bite_drama");
			Object.DestroyImmediate(GameObject.Find(drama[i] + "(Clone)"));
			Assert.False(Shown(drama[i]));
		}
	}

	[Fact]
	public void TimeUpFlashPausesGoingBackwardAndResumesGoingForwardUnlessFromAJump()
	{
		Animator flash = null;
		Scene(() =>
		{
			Ctrl("play_forward");
			flash = Add<TimeUpLWF>(Obj("text", null, Obj("flash", "game_timeup_flash"))).GetComponent<Animator>();
		});
		// Going backward pauses the flash and going forward resumes it. When forward is entered
		// from pig_jump the flash stays paused.
		gc.SetState("play_backward");
		Assert.Equal(0, flash.speed);
		gc.SetState("play_forward");
		Assert.Equal(1, flash.speed);
		gc.SetState("play_backward");
		gc.SetState("pig_jump");
		gc.SetState("play_forward");
		Assert.Equal(0, flash.speed);
	}

	[Fact]
	public void TimeUpTextFreezesGoingBackwardOnlyBeforeItsClipEndsAndEndsTheDrama()
	{
		PlayMakerFSM text = null;
		Scene(() =>
		{
			Ctrl("play_forward", "play_forward FINISHED_DRAMA drama_over");
			text = Fsm(Obj("timeup_text"), "forward", "* BACK backward", "* GO forward");
			Add<TextDramaTimeup>(text.gameObject);
		});
		var animator = text.GetComponent<Animator>();
		// BACK freezes the text only before its clip ends. After 1.1 s, BACK leaves it running,
		// and the finish signal sends FINISHED_DRAMA and removes the text.
		text.SendEvent("BACK");
		Assert.Equal(0, animator.speed);
		text.SendEvent("GO");
		Assert.Equal(1, animator.speed);
		PlayerLoop.Run(1.1f);
		text.SendEvent("BACK");
		Assert.Equal(1, animator.speed);
		text.gameObject.SendMessage("_SendFinishDramaSignal");
		PlayerLoop.Frame();
		Assert.Equal("drama_over", gc.ActiveStateName);
		Assert.False(text);
	}

	[Theory]
	[InlineData("play_forward", 3)]
	[InlineData("time_up", 0)]
	public void GoldenPigDoesNothingWithAFullHerdOrOutsidePlay(string state, int joined)
	{
		GoldenPig golden = null;
		Scene(() =>
		{
			Ctrl(state);
			Herd();
			Add<Spawner>(spawn, "pigPrefab", pigPrefab);
			Leader();
			golden = Add<GoldenPig>(Obj("golden"));
		});
		// A full herd, or a state outside play, leaves the golden pig in place and the count
		// unchanged.
		Join(joined);
		golden.OnTriggerEnter2D(leader.collider2D);
		PlayerLoop.Frame();
		Assert.True(golden);
		Assert.Equal(joined, FriendPig.GetJoinPigCount());
	}

	[Fact]
	public void EndlessCounterShowsInRunEndlessAndRisesElsewhere()
	{
		GameObject panel = null;
		UILabel label = null;
		Scene(() =>
		{
			var root = Obj("ui");
			panel = Obj("wolf_count", null, root);
			label = Add<UILabel>(Obj("label", null, panel));
			Add<EndlessWolfCountManager>(root, "wolfCount", Add<Animator>(panel).gameObject);
			Object.DontDestroyOnLoad(root);
		});
		label.text = "7";
		var up = panel.GetComponent<Animator>();
		// run_endless resets the label to 0 and keeps the panel down. select raises it, and it is
		// still raised after a short endless visit followed by run.
		Application.LoadLevel("run_endless");
		PlayerLoop.Run(1.1f);
		Assert.False(up.GetBool("IsUp"));
		Assert.Equal("0", label.text);
		Application.LoadLevel("select");
		Assert.True(up.GetBool("IsUp"));
		Application.LoadLevel("run_endless");
		PlayerLoop.Run(0.5f);
		Application.LoadLevel("run");
		PlayerLoop.Run(1f);
		Assert.True(up.GetBool("IsUp"));
	}

	[Theory]
	[InlineData(0, "1", 1)]
	[InlineData(3, "3", 3)]
	public void EndlessResultShowsThisRunAndTheBestAndSavesANewBest(int best, string bestLabel, int saved)
	{
		UILabel[] labels = null;
		// The run beats one wolf. A best of 0 shows and saves 1, while a best of 3 shows and keeps
		// 3. The result also removes the wooden panel and disables the pause button.
		PlayerPrefs.SetInt("maxBeatNum", best);
		PlayerLoop.RegisterScene("endless_result", () =>
		{
			var result = Obj("result");
			labels = new[] { Add<UILabel>(Obj("score", null, result)), Add<UILabel>(Obj("best", null, result)) };
			Add<EndlessScore>(result, "score", labels[0].gameObject, "bestScore", labels[1].gameObject);
		});
		Scene(() =>
		{
			Ctrl("play_forward");
			Wolf<EndlessWolf>(100, ",2");
			Obj("panel", "wooden_panel");
			Add<UIButton>(Add<UISprite>(Obj("pause", "pause_button")).gameObject);
		});
		FsmOf(wolf.transform).SetState("appear_next_wolf");
		gc.SetState("result");
		PlayerLoop.Frame();
		Assert.Equal("1", labels[0].text);
		Assert.Equal(bestLabel, labels[1].text);
		Assert.Equal(saved, PlayerPrefs.GetInt("maxBeatNum"));
		Assert.Null(GameObject.FindWithTag("wooden_panel"));
		Assert.False(GameObject.FindWithTag("pause_button").GetComponent<UIButton>().enabled);
	}
}
