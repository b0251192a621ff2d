/*
 * Tests the menu side of the game and the stage pieces it shares, running everything through a
 * simulated player loop. The areas covered are stage select and unlocks, the scene path from boot
 * to a stage and back, pausing, swipes, stage sets and platforms, scrolling, text dramas, sound
 * and pools. Each test builds or registers scenes through the base helpers and advances time with
 * Run and Frame. It sends the messages that animation events would send, then checks object
 * presence, animator flags, saved preferences and logged machine states. Each scene builder is
 * registered before the load that needs it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DaikonForge.Tween;
using PathologicalGames;
using UnityEngine;
using Xunit;

public class MenuTests : MenuTest
{
	[Fact]
	public void J13_LoadingSelectSetsTheStagesAndPlaysAPendingUnlock()
	{
		// Select with a stored max of 1 and a current clear of 2 leaves one stage pending. The
		// right stage still shows locked, the buttons stay off, and the saved max has already
		// risen to 2.
		var unlock = Select(1, 2);
		Assert.Equal("unlocked_center locked_right", Shown());
		Assert.False(ButtonsOn());
		Assert.Equal(2, PlayerPrefs.GetInt("maxClearNum"));
		// After one second the right stage unlocks with smoke and the unlock sound plays. The
		// returned object's own audio starts only one second after that.
		Run(1);
		Assert.Equal("unlocked_center unlocked_right smoke_right", Shown());
		Assert.Equal("cb_se_stageunlock", Played(Find("se").GetComponent<SEManager>()));
		Assert.False(unlock.GetComponent<AudioSource>().isPlaying);
		Run(1);
		Assert.True(unlock.GetComponent<AudioSource>().isPlaying);
		// The buttons return only once both animation-end messages have arrived: the stage one
		// first, then the smoke one.
		Find("stages").SendMessage("_OnStageAnimEnd");
		Assert.False(ButtonsOn());
		Find("stages").SendMessage("_OnSmokeAnimEnd");
		Assert.True(ButtonsOn());
	}

	[Fact]
	public void StageUnlockShowsEachProgressAndUnlocksOnlyAPendingStage()
	{
		// Each case is (stored max, current clear, expected shown pieces, buttons on). Smoke
		// appears only when current is above max. Max 2 with current 3 also brings in the endless
		// stage with its own smoke.
		var cases = new[]
		{
			(0, 0, "locked_center locked_right", true),
			(0, 1, "unlocked_center smoke_center locked_right", false),
			(1, 1, "unlocked_center locked_right", true),
			(2, 2, "unlocked_center unlocked_right", true),
			(2, 3, "unlocked_center unlocked_right endless_stage smoke_endless", true),
			(3, 3, "unlocked_center unlocked_right endless_stage", true),
		};
		foreach (var (max, current, shown, buttons) in cases)
		{
			// Reset clears the previous case's scene and logged errors, so each case starts on its
			// own.
			PlayerLoop.Reset();
			Select(max, current);
			// 1.1 s passes the one-second unlock delay seen in the test above, before the stage
			// animation-end message is sent.
			Run(1.1f);
			Find("stages").SendMessage("_OnStageAnimEnd");
			Assert.Equal(shown, Shown());
			Assert.Equal(buttons, ButtonsOn());
			// The saved value is the larger of the two inputs. For example, (0,1) saves 1 and
			// (3,3) keeps 3.
			Assert.Equal(Math.Max(max, current), PlayerPrefs.GetInt("maxClearNum"));
			Assert.Empty(PlayerLoop.Errors);
		}
	}

	[Fact]
	public void J14_TheMenusLeadFromBootThroughTutorialAndSelectToAStageAndBack()
	{
		// These locals are assigned inside scene builders, which run only when their scene loads,
		// so each is read only after its load.
		GameObject clock = null, pig = null, button = null, hang = null, result = null, normal = null, endless = null, arrow = null;
		SEManager se = null;
		Seen gc = null;
		PlayerLoop.ScreenHeight = 1440;
		// Built once before boot: an inactive clock display kept across loads, and a kept sound
		// manager that later scenes play through.
		Build(() =>
		{
			(clock = Obj("clock", null, Add<StageTop>(Kept("top")).gameObject)).SetActive(false);
			UnityEngine.Object.DontDestroyOnLoad(se = Sound("cb_se_stageselect"));
		});
		PlayerLoop.RegisterScene("boot", () => Add<ToStart>(Obj("boot"), "nextScene", "tutorial"));
		PlayerLoop.RegisterScene("tutorial", () => Add<TutorialPanel>(Ui("panel"), "nextScene", "select"));
		PlayerLoop.RegisterScene("select", () =>
		{
			(button = Ui("stage_1", null, Obj("stage_ui", "stage_ui"))).transform.position = new Vector3(3, 2, 0);
			Add<StageChange>(button, "stagePig", pig = Ui("pig", "stage_pig"), "LWFPrefab", Prefab("lwf"), "nextScene", "run");
			Obj("arrow", "arrow");
			Add<SwitchPanel>(Obj("switch"), "normal", normal = Ui("normal"), "endless", endless = Ui("endless"), "arrow", arrow = Obj("a"), "reverseArrow", Obj("r"));
		});
		PlayerLoop.RegisterScene("run", () =>
		{
			gc = Machine("GameController", "start ON_COMPLETE done");
			result = Add<ResultPanel>(Ui("result")).gameObject;
			hang = Add<ToSelect>(Ui("hang"), "nextScene", "select", "arrow", Obj("arrow")).gameObject;
			Ui("pig", "stage_pig");
		});

		// Loading boot turns the clock on, and two frames later the tutorial panel is up. Its
		// expected 4/3 scale goes with the 1440 screen height set above. Raising the panel leads
		// to select after half a second.
		Application.LoadLevel("boot");
		Assert.True(clock.activeSelf);
		Frame(2);
		Assert.Equal(new Vector3(4 / 3f, 4 / 3f, 1), Find("panel").transform.localScale);
		Find("panel").GetComponent<TutorialPanel>().PanelUp();
		Run(.5f);
		Level("select");

		// Selecting stage 1 moves the pig under the button, disables the button, plays the select
		// sound and removes the arrow. After 1.3 s the stage UI sits at y 1.5 and the animation
		// prefab has been made.
		button.GetComponent<StageChange>().StageSelect();
		Assert.Same(button.transform, pig.transform.parent);
		Assert.False(button.GetComponent<UIButton>().enabled);
		Assert.Equal("cb_se_stageselect", Played(se));
		Gone("arrow");
		Run(1.3f);
		Near(1.5f, Find("stage_ui").transform.position.y);
		Assert.NotNull(Find("lwf(Clone)"));
		// The clock is switched off here so that the assert after the load shows that entering the
		// run scene leaves it off.
		clock.SetActive(false);
		button.SendMessage("_ToStage1");
		Level("run");
		Assert.False(clock.activeSelf);

		// Disappear raises the result panel. Its _StageSelect message then completes the
		// controller machine, which logs start followed by done.
		result.GetComponent<ResultPanel>().Disappear();
		Assert.True(Bool(result, "IsUp"));
		result.SendMessage("_StageSelect");
		Assert.Equal("start done ", gc.states);
		// Hanging the pig raises the hang panel within 0.5 s. Select loads after about one second,
		// and the clock is shown again there.
		hang.GetComponent<ToSelect>().PigHung();
		Run(.5f);
		Assert.True(Bool(hang, "IsUp"));
		Run(.52f);
		Level("select");
		Assert.True(clock.activeSelf);

		var panels = Find("switch").GetComponent<SwitchPanel>();
		// ShowUpEndless enables the endless button and raises the normal panel; 0.8 s later it has
		// lowered the endless panel and hidden the arrow. ShowUpNormal reverses each of these
		// steps.
		panels.ShowUpEndless();
		Assert.True(endless.GetComponent<UIButton>().enabled);
		Assert.True(Bool(normal, "IsUp"));
		Run(.8f);
		Assert.True(Bool(endless, "IsDown"));
		Assert.False(arrow.activeSelf);
		panels.ShowUpNormal();
		Assert.False(endless.GetComponent<UIButton>().enabled);
		Assert.True(Bool(endless, "IsUp"));
		Run(.8f);
		Assert.True(Bool(normal, "IsDown"));
	}

	[Fact]
	public void J15_PausePressStopsTimeAndSecondPressResumes()
	{
		// The pause button's sprite is hidden in select and appears one frame into a run.
		var button = PauseUi();
		var sprite = button.GetComponent<UISprite>();
		PauseManager pauser = null;
		MonoBehaviourEx pig = null;
		PlayerLoop.RegisterScene("pause", () => Obj("pause", "pause_root"));
		Application.LoadLevel("select");
		Assert.False(sprite.enabled);
		Load("run", () => { pauser = Pauser(); pig = Add<MonoBehaviourEx>(Obj("pig")); });
		Frame();
		Assert.True(sprite.enabled);
		// The first press loads the pause scene, stops time, disables the pig's component and
		// swaps the sprite to the play icon. The second press undoes each of these one frame
		// later.
		button.OnPressButton();
		Assert.NotNull(Find("pause"));
		Speed(0);
		Assert.False(pig.enabled);
		Assert.Equal("btn_play", sprite.spriteName);
		button.OnPressButton();
		Frame();
		Gone("pause");
		Speed(1);
		Assert.True(pig.enabled);
		Assert.Equal("ui_pause", sprite.spriteName);
		// Slow(.2f, .3f) runs time at 0.2, and normal speed is back after 1.52 s of loop time.
		pauser.Slow(.2f, .3f);
		Speed(.2f);
		Run(1.52f);
		Speed(1);
	}

	[Fact]
	public void AndroidBackKeyPausesInARunGoesBackFromSelectAndQuitsFromTheStart()
	{
		PauseUi();
		PlayerLoop.Platform = RuntimePlatform.Android;
		// Each back() queues Escape and runs one frame. In a run it toggles pause, in select it
		// goes to start_scene, and only from start_scene does it request a quit.
		Action back = () => { PlayerLoop.KeysDown.Add(KeyCode.Escape); Frame(); };
		Load("run", () => Pauser());
		back();
		Speed(0);
		back();
		Speed(1);
		Application.LoadLevel("select");
		back();
		Level("start_scene");
		Assert.False(PlayerLoop.QuitRequested);
		back();
		Assert.True(PlayerLoop.QuitRequested);
	}

	[Fact]
	public void PauseRestartReloadsTheEndlessRunWithOrWithoutItsPanelAndMenuGoesToSelect()
	{
		var button = PauseUi();
		GameObject curtain = null, panel = null;
		PauseReaction reaction = null;
		// The curtain and wooden panel are kept across loads so their state can be checked through
		// each reload.
		Build(() => { curtain = Add<Curtain>(Kept("curtain", "curtain")).gameObject; panel = Kept("panel", "wooden_panel"); });
		PlayerLoop.RegisterScene("pause", () => reaction = Add<PauseReaction>(Obj("pause", "pause_root"), "selectScene", "select", "run_endless", "run_endless"));
		// Each restart reloads run_endless through this builder, so Find("gc") returns a new
		// object afterwards.
		Load("run_endless", () => { Pauser(); Add<GameController>(Obj("gc", "GameController"), "stageIndex", 4); });
		Action pause = () => { Frame(); button.OnPressButton(); Frame(); };
		// Two rounds: the first restart hides the panel, so the second round restarts with the
		// panel already hidden. Both rounds must behave the same.
		for (int i = 0; i < 2; i++)
		{
			var gc = Find("gc");
			pause();
			// Restart hides the panel, closes the curtain and disables the pause button at once.
			// One second later the scene is rebuilt, the pause scene is gone, the curtain is open
			// and the button is enabled again.
			reaction.Restart();
			Assert.False(panel.activeSelf);
			Assert.True(Bool(curtain, "IsClose"));
			Assert.False(button.IsEnable());
			Run(1);
			Assert.NotSame(gc, Find("gc"));
			Gone("pause");
			Assert.True(Bool(curtain, "IsOpen"));
			Assert.True(button.IsEnable());
		}
		pause();
		// Menu loads select with the curtain closed, and Speed(1) shows that time runs again.
		reaction.Menu();
		Level("select");
		Assert.True(Bool(curtain, "IsClose"));
		Speed(1);
	}

	[Fact]
	public void J16_ALeftwardTouchSwipeResumesTheHeldGame()
	{
		PlayerLoop.Platform = RuntimePlatform.Android;
		// SwipeScene leaves the game held, with time stopped and the pause button gone. A touch
		// moving from x 100 to x 60 goes leftward, so it resumes play and logs back on the
		// controller.
		var gc = SwipeScene();
		Speed(0);
		Gone("pause_button");
		Touch(TouchPhase.Began, 100);
		Touch(TouchPhase.Moved, 60);
		Speed(1);
		Assert.NotNull(Find("pause_button"));
		Assert.Equal("start back ", gc.states);
		Gone("swipe");
	}

	[Fact]
	public void ASwipeCountsOnlyLeftwardByTouchOnADeviceAndByMouseInTheEditor()
	{
		// On a device, a touch moving from 100 to 140 goes rightward, so time stays stopped.
		PlayerLoop.Platform = RuntimePlatform.IPhonePlayer;
		SwipeScene();
		Touch(TouchPhase.Began, 100);
		Touch(TouchPhase.Moved, 140);
		Speed(0);
		// In the editor, touches are cleared and the held mouse moves to 100, 140 and then 90. The
		// swipe object survives every frame up to the leftward step to 90.
		PlayerLoop.Platform = RuntimePlatform.WindowsEditor;
		PlayerLoop.Touches.Clear();
		PlayerLoop.MouseDown = PlayerLoop.MouseHeld = true;
		foreach (var x in new[] { 100, 140, 90 })
		{
			Assert.NotNull(Find("swipe"));
			PlayerLoop.MousePosition = new Vector3(x, 300);
			Frame();
		}
		Speed(1);
		Gone("swipe");
	}

	[Fact]
	public void J17_EdgeTriggersAddTheNextStageSetOnceAndRecycleAPassedOne()
	{
		// Each set prefab holds two friend pigs, a size-2 platform and a terminal. The terminal's
		// right child later trips the edges.
		var pig = Prefab("pig", p => p.tag = "friend_pig");
		var prefab = Prefab("set", go =>
		{
			Add<FriendPigGroup>(Obj("friend_pigs", null, go), "size", 2, "friendPigPrefab", pig);
			Add<PlatformCreator>(Obj("platform", null, go), "platformPrefab", PlatformPrefab(), "size", 2);
			Terminal(go);
		});
		var edges = SetScene(new List<GameObject> { prefab }, 0);
		var first = Terminal(Obj("set0", null, Find("scroll")));
		// For set0's terminal, edges[1] first and then edges[0] twice must add exactly one new set
		// and recycle nothing.
		edges[1].OnTriggerEnter2D(Col(first));
		edges[0].OnTriggerEnter2D(Col(first));
		edges[0].OnTriggerEnter2D(Col(first));
		var set = Find("set(Clone)").transform;
		Assert.Equal(new[] { "set(Clone)" }, Sets());
		// The new set is placed at x 30, and two frames later its pigs stand at x 29 and 30.
		Assert.Equal(30, set.position.x);
		Frame(2);
		var pigs = set.Find("friend_pigs").Cast<Transform>().ToList();
		Assert.Equal(new[] { 29f, 30f }, pigs.Select(p => p.position.x));
		var platform = set.Find("platform").GetComponentInChildren<Platform>().transform;
		var terminal = set.Find("terminal/terminal_right").gameObject;
		// The new set's terminal enters edges[0] and then edges[1]. That returns its pigs and
		// platform to their pools at once and destroys the emptied set within 0.3 s. The pooled
		// objects and set0 survive.
		edges[0].OnTriggerEnter2D(Col(terminal));
		edges[1].OnTriggerEnter2D(Col(terminal));
		Assert.All(pigs, p => Assert.False(p.gameObject.activeSelf));
		Assert.Same(Find("friend_pig_pool").transform, pigs[0].parent);
		Assert.Same(Find("platform_pool").transform, platform.parent);
		Run(.3f);
		Assert.False(set);
		Assert.True(pigs[0] && pigs[1] && platform && Find("set0"));
	}

	[Fact]
	public void StageSetsFollowSetDataWrappingAndMinusOnePicksAnyPrefab()
	{
		// Set data is 1, 0, -1 over prefabs a and b. Index 1 gives b, 0 gives a, and -1 gives
		// either. The fourth call wraps around to the first entry, giving b again.
		SetScene(new List<GameObject> { Prefab("a"), Prefab("b") }, 1, 0, -1);
		var manager = Find("sets").GetComponent<StageSetManager>();
		for (int i = 0; i < 4; i++) { manager.CreateNext(); }
		var made = Sets();
		Assert.Equal(new[] { "b(Clone)", "a(Clone)" }, made.Take(2));
		Assert.Contains(made[2], new[] { "a(Clone)", "b(Clone)" });
		Assert.Equal("b(Clone)", made[3]);
	}

	[Fact]
	public void J18_APlatformIsBuiltForItsSizeRebuiltOnAChangeAndRefreshedFromThePool()
	{
		var prefab = PlatformPrefab();
		PlatformCreator first = null, second = null;
		// Size 3 puts the end pieces at x -1.5 and 1.5 and scales the center by 3 with texture
		// tiling of 3. It also sets a 4 by 0.15 collider and z 1.
		Build(() => { Pool("platform_pool"); first = Add<PlatformCreator>(Obj("a"), "platformPrefab", prefab, "size", 3); });
		Frame(2);
		var platform = first.GetComponentInChildren<Platform>();
		Assert.Equal(-1.5f, Piece(platform, "left").position.x);
		Assert.Equal(1.5f, Piece(platform, "right").position.x);
		Assert.Equal(3, Piece(platform, "center").localScale.x);
		Assert.Equal(new Vector2(3, 1), Piece(platform, "center").renderer.material.mainTextureScale);
		Assert.Equal(new Vector2(4, .15f), platform.GetComponent<BoxCollider2D>().size);
		Assert.Equal(1, platform.transform.position.z);
		// Changing the size from 3 to 1 rebuilds in place: there are still three pieces, and the
		// center's scale becomes 1.
		platform.IntField("size", 3, 1);
		Assert.Equal(3, platform.transform.childCount);
		Assert.Equal(1, Piece(platform, "center").localScale.x);
		// After BackToPool, a new size-2 creator gets the same Platform from the pool, refreshed
		// to a center scale of 2.
		first.BackToPool();
		Build(() => second = Add<PlatformCreator>(Obj("b"), "platformPrefab", prefab, "size", 2));
		Frame();
		Assert.Same(platform, second.GetComponentInChildren<Platform>());
		Assert.Equal(2, Piece(platform, "center").localScale.x);
	}

	[Fact]
	public void J19_TheStageScrollsTheCameraMovesAndThingsFollowLockAndFit()
	{
		// The scroller and the camera share one second each for forward, backward and stop.
		var setting = new Setting { timeToForward = 1, timeToBackward = 1, timeToStop = 1 };
		var pig = Prefab("pig", p => Add<Rigidbody2D>(p, "gravityScale", 0f));
		GameObject stage = null, pigs = null, cam = null, leader = null, follow = null, rope = null, locked = null;
		UVSlider uv = null;
		PlayerLoop.ScreenWidth = 2160;
		Build(() =>
		{
			pigs = Obj("pigs");
			Fsm(stage = Obj("stage"), "idle", "* FORWARD forward", "* BACKWARD backward");
			Add<ScrollObject>(stage, "setting", setting, "speedForward", new Vector2(-2, 0), "speedBackward", new Vector2(3, 0));
			Add<FriendPigLauncher>(stage, "wait", .5f, "friendPig", pig, "speed", new Vector2(50, 0));
			Fsm(cam = Obj("camera"), "idle", "* FORWARD forward", "* BACKWARD backward");
			Add<GameCamera>(cam, "setting", setting, "forwardPosition", new Vector2(1, 1), "backwardPosition", new Vector2(-1, 0));
			Add<FixWidthResolution>(cam, "size", 10f);
			uv = Add<UVSlider>(Obj("bg"), "scrollSpeed", new Vector2(.5f, 0));
			Fsm(leader = Obj("leader", "leader_pig"), "run", "run RELEASE_ROPE free");
			follow = Add<FollowHeight>(Obj("follow"), "target", leader, "offset", 2f).gameObject;
			(rope = Add<RopeTerminal>(Obj("rope", null, Obj("rope_base"))).gameObject).transform.position = new Vector3(0, 5, 0);
			Add<PhysicsLock2D>(locked = Add<Rigidbody2D>(Obj("locked")).gameObject, "isLockPositionY", true);
		});
		Frame();
		// The expected size for width 2160: .5/.5625 ≈ 0.889, minus 1 gives -0.111, halving gives
		// -0.056, adding 1 gives 0.944, and times 10 gives about 9.44.
		Near(10 * (1 + (.5f / .5625f - 1) / 2), cam.GetComponent<Camera>().orthographicSize);
		PlayMakerFSM.BroadcastEvent("FORWARD");
		Run(1);
		// One second at a scroll speed of 0.5 gives a texture offset of 0.5, and the camera sits
		// at its forward position. BACKWARD then moves it to (-1,0,0).
		Near(.5f, uv.renderer.material.mainTextureOffset.x);
		Assert.Equal(new Vector3(1, 1, 0), cam.transform.position);
		PlayMakerFSM.BroadcastEvent("BACKWARD");
		Run(1);
		Assert.Equal(new Vector3(-1, 0, 0), cam.transform.position);
		// After the third second the stage is at x 2.5 and the launcher has added two pigs under
		// pigs.
		Run(1);
		Near(2.5f, stage.transform.position.x);
		Assert.Equal(2, pigs.transform.childCount);

		// The y-locked body stays at 0. With the leader at y 4 and an offset of 2, the follower
		// sits at y 6. The rope terminal the leader touched moves to y 2.
		Assert.Equal(0, locked.transform.position.y);
		leader.transform.position = new Vector3(0, 4, 0);
		rope.GetComponent<RopeTerminal>().OnTriggerEnter2D(Col(leader));
		Frame();
		Assert.Equal(6, follow.transform.position.y);
		Assert.Equal(2, rope.transform.position.y);
		// Moving the leader out to x 40 takes its machine to free, whose only registered way in is
		// RELEASE_ROPE.
		leader.transform.position = new Vector3(40, 4, 0);
		Frame();
		Assert.Equal("free", leader.GetComponent<PlayMakerFSM>().ActiveStateName);
	}

	[Fact]
	public void J20_TextsSignalTheControllerAndThingsLeaveAtTheirTime()
	{
		// The clear text waits 1 s and the game-over text 2 s. Each drama that ends adds one drama
		// entry to the controller's log.
		var clear = Prefab("ui_run_game_clear", p => Add<TextDramaClear>(p, "delay", 1f));
		var over = Prefab("ui_run_game_over", p => Add<TextDramaGameover>(p, "delay", 2f));
		var attacker = Prefab("attack_wolf", p =>
		{
			Fsm(p, "start", "* BACKWARD backward");
			Add<WolfAttack>(p); Add<MonoBehaviourEx>(p); Add<Animator>(p);
			Add<SkeletonAnimation>(Obj("sprite_normal", null, p));
			Add<SkeletonAnimation>(Obj("sprite_crying", null, p));
		});
		Seen gc = null, wolf = null;
		TextDrama drama = null;
		GameObject before = null, kept = null;
		Build(() =>
		{
			gc = Machine("GameController", "* FINISHED_DRAMA drama");
			wolf = Machine("wolf", "* SIGNAL_NEXT_ATTACK next", "* FINISHED_ATTACK done");
			drama = Add<TextDrama>(Obj("text_drama"), "textPrefab", new[] { clear, over });
			Add<TextDramaTimeup>(Obj("timeup"));
			Add<TextDramaEventHandler>(Obj("ready_go"));
			// With rate 2, rare is gone after the first frame. The suicider and eaten objects
			// remove themselves after their delays of 1 s and 0.5 s.
			Add<DestroyOnStart>(Obj("rare"), "rate", 2f);
			Add<Suicider>(Obj("suicider"), "delay", 1f);
			Add<PublishDestroy>(Obj("publish"));
			kept = Add<DoNotDestroy>(Obj("kept")).gameObject;
			Add<OpeningScene>(Obj("opening"), "before", before = Obj("before"), "after", Obj("after"));
			var gameOver = Obj("game_over");
			gameOver.transform.position = new Vector3(1, 0, 0);
			Add<iTweenPath>(Obj("wind", null, gameOver), "nodes", new List<Vector3> { Vector3.zero, Vector3.one });
			Add<UIRunGameOver>(gameOver, "offset", new Vector3(0, 2, 0));
			foreach (var name in new[] { "sign", "sign2" })
			{
				var s = Obj(name);
				Fsm(s, "start", "* BACKWARD backward");
				// Each sign gets an attack-wolf start position of (5,1,0), which the popped wolf
				// takes below.
				Add<WarningSign>(s).SetWolfAttackDetail(new WolfAttackDetail { attackWolfPrefab = attacker, wolfStartPosition = new Vector3(5, 1, 0) });
				Add<MonoBehaviourEx>(s);
			}
			var eaten = Add<SplineObject>(Obj("pig_eaten", null, Obj("splines", "special_attack_spline")));
			eaten.AddNode(Vector3.zero);
			eaten.CalculateSpline();
			Add<PigEatenAnimation>(Obj("eaten"), "delay", .5f);
		});
		// Two text names produce two children under the drama.
		drama.SetTextName("ui_run_game_clear");
		drama.SetTextName("ui_run_game_over");
		Assert.Equal(2, drama.transform.childCount);
		// Game over sits at (1,0,0) and the offset is (0,2,0), so the nodes zero and one move to
		// (1,2,0) and (2,3,1).
		Assert.Equal(new[] { new Vector3(1, 2, 0), new Vector3(2, 3, 1) }, Find("game_over").GetComponent<SplineObject>().Spline.ControlPoints);
		Frame();
		Gone("rare");
		// At one second the clear text has ended the first drama. At two seconds the game-over
		// text has ended a second one.
		Run(1);
		Assert.Equal("start drama ", gc.states);
		Gone("suicider");
		Run(1);
		Assert.Equal("start drama drama ", gc.states);
		Gone("eaten");
		// Timeup and ready_go each add one drama, four in all. Publish, opening and sign remove
		// themselves, and the opening change hides its before object.
		foreach (var name in new[] { "timeup", "ready_go" }) { Find(name).SendMessage("_SendFinishDramaSignal"); }
		Find("publish").SendMessage("_SendSignalDestroy");
		Find("opening").SendMessage("_ChangeSprite");
		Assert.False(before.activeSelf);
		Find("opening").SendMessage("_Suicide");
		Find("sign").SendMessage("_SendWolfPopSignal");
		Frame();
		Assert.Equal("start drama drama drama drama ", gc.states);
		Gone("timeup", "ready_go", "publish", "opening", "sign");

		var attack = Find("attack_wolf(Clone)");
		Assert.Equal(new Vector3(5, 1, 0), attack.transform.position);
		// 'crying/run' hides the normal sprite and plays run on the crying one.
		attack.SendMessage("_ChangeAnimation", "crying/run");
		Assert.False(attack.transform.Find("sprite_normal").gameObject.activeSelf);
		Assert.Equal("run", attack.GetComponentInChildren<SkeletonAnimation>().Playing);
		// Next and finish log next and done on the wolf machine. Between them, BACKWARD sets the
		// animator speed to 2.5.
		attack.SendMessage("_SendNextSignal");
		PlayMakerFSM.BroadcastEvent("BACKWARD");
		Assert.Equal(2.5f, attack.GetComponent<Animator>().speed);
		attack.SendMessage("_FinishAttack");
		Frame();
		Assert.Equal("start next done ", wolf.states);
		Gone("attack_wolf(Clone)", "sign2");
		// After loading another level only the DoNotDestroy object is left; the text drama is
		// gone.
		Application.LoadLevel("next");
		Assert.True(kept);
		Gone("text_drama");
	}

	[Fact]
	public void J21_ANamedClipPlaysAndTheSoundObjectFollowsTheScene()
	{
		SEManager se = null;
		GameObject sound = null;
		Build(() =>
		{
			// The sound object under the kept unite root is turned off in run_2 and back on in
			// epilogue.
			se = Sound("cb_se_swipe", "cb_se_stageselect");
			var unite = Kept("unite");
			Add<SoundUniteManager>(unite, "sound_m", sound = Obj("sound_m", null, unite));
		});
		se.PlaySoundEffect("cb_se_stageselect");
		Assert.Equal("cb_se_stageselect", Played(se));
		Application.LoadLevel("run_2");
		Assert.False(sound.activeSelf);
		Application.LoadLevel("epilogue");
		Assert.True(sound.activeSelf);
	}

	[Fact]
	public void SEManagerThrowsOnAnUnknownNameAndKeepsTheFirstClipOfAName()
	{
		var first = new AudioClip { name = "a" };
		SEManager se = null;
		// With two clips named a, playing a must use the first one, and an unknown name throws
		// KeyNotFoundException.
		Build(() => se = Add<SEManager>(Obj("se"), "sounds", new List<AudioClip> { first, new AudioClip { name = "a" } }));
		Assert.Throws<KeyNotFoundException>(() => se.PlaySoundEffect("b"));
		se.PlaySoundEffect("a");
		Assert.Same(first, se.GetComponent<AudioSource>().clip);
	}

	[Fact]
	public void J22_PoolSamplesLogTheirPoolsAndSpawnOnTheirTimers()
	{
		var audio = Prefab("audio", p => { Add<AudioSource>(p); Add<OnSpawnedExample>(p); }).GetComponent<AudioSource>();
		var fx = Prefab("fx", p => Add<ParticleSystem>(p, "duration", 1f)).GetComponent<ParticleSystem>();
		SpawnPool sounds = null, particles = null, waits = null;
		Build(() =>
		{
			Add<OnCreatedDelegateExample>(Obj("delegate"));
			Add<ReallySimpleAudioSpawner>((sounds = Pool("Audio")).gameObject, "prefab", audio, "spawnInterval", 1f);
			particles = Pool("Particles");
			Add<ReallySimpleParticleSpawner>(Obj("fx"), "poolName", "Particles", "prefab", fx, "spawnInterval", 1f);
			waits = Pool("Wait");
			Add<ParticleWaitTest>(Obj("wait"), "particlesPoolName", "Wait", "particleSystemPrefab", fx, "spawnInterval", .25f);
		});
		Assert.True(Logged("Delegate ran for pool Audio"));
		// The first frame spawns one audio clone, which logs its spawn with a pitch in 0.7 to 1.4,
		// and one particle clone. Each one-second interval adds one more of each.
		Frame();
		Assert.InRange(sounds.GetComponentInChildren<AudioSource>().pitch, .7f, 1.4f);
		Assert.True(Logged("OnSpawned running for 'audio(Clone)' in pool 'Audio'"));
		Assert.Equal(1, particles.transform.childCount);
		Run(1);
		Assert.Equal(2, sounds.transform.childCount);
		Assert.Equal(2, particles.transform.childCount);
		Assert.Equal(1, waits.transform.childCount);
		// Despawning an audio clone logs OnDespawned.
		sounds.Despawn(sounds.transform.Cast<Transform>().First());
		Assert.True(Logged("OnDespawned"));
		// The wait pool, spawning every 0.25 s, holds 2 children after 3.3 s and 3 after 5.3 s.
		// Only two of them carry a ParticleSystem.
		Run(2.3f);
		Assert.Equal(2, waits.transform.childCount);
		Run(2);
		Assert.Equal(3, waits.transform.childCount);
		Assert.Equal(2, waits.GetComponentsInChildren<ParticleSystem>().Length);
	}
}
