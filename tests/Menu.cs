/*
 * Helpers for the menu, pause and stage-building tests put small scenes together through
 * PlayerLoop, run them, and read back what the scripts did. A scene is built either inside Build
 * or registered by name and loaded with Load. SetScene, Touch and SwipeScene then advance a frame
 * so the new scripts are updated before the test looks. Input reaches the scripts only through
 * PlayerLoop.Touches, written just before a frame. Results are read from tags, PlayerPrefs,
 * Time.timeScale, the loaded level name and the state names that Seen records.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using PathologicalGames;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// Scene pieces for the menu, pause and stage-building tests.
public abstract class MenuTest : SceneTest
{
	// Records the states its machine enters.
	protected class Seen : MonoBehaviour
	{
		public string states = "";
		/// <summary>
		/// Each call appends the active state name and a space, so entering start and then back
		/// leaves "start back ".
		/// </summary>
		void _OnChangeState() { states += GetComponent<PlayMakerFSM>().ActiveStateName + " "; }
	}

	/// <summary>
	/// The object's name and tag are both set to tag, and each transition string, such as "start
	/// SWIPE_BACK back", is handed to Fsm unchanged.
	/// </summary>
	protected static Seen Machine(string tag, params string[] transitions) { var go = Obj(tag, tag); Fsm(go, "start", transitions); return Add<Seen>(go); }
	protected static void Load(string scene, Action build) { PlayerLoop.RegisterScene(scene, build); Application.LoadLevel(scene); }
	protected static void Run(float seconds) { PlayerLoop.Run(seconds); }
	protected static void Frame(int n = 1) { for (int i = 0; i < n; i++) { PlayerLoop.Frame(); } }
	protected static void Build(Action build) { PlayerLoop.Build(build); }
	protected static GameObject Prefab(string name, Action<GameObject> build = null) { return PlayerLoop.Prefab(name, build); }
	protected static GameObject Find(string name) { return GameObject.Find(name); }
	protected static void Gone(params string[] names) { Assert.All(names, n => Assert.Null(Find(n))); }
	protected static GameObject Kept(string name, string tag = null) { var go = Obj(name, tag); Object.DontDestroyOnLoad(go); return go; }
	/// <summary>
	/// An existing 2D collider is reused, so a second BoxCollider2D is never added to the same
	/// object.
	/// </summary>
	protected static Collider2D Col(GameObject go) { return go.GetComponent<Collider2D>() ?? go.AddComponent<BoxCollider2D>(); }
	protected static SpawnPool Pool(string name) { return Add<SpawnPool>(Obj(name), "poolName", name); }
	protected static bool Bool(GameObject go, string name) { return go.GetComponent<Animator>().GetBool(name); }
	/// <summary>
	/// The tolerance is 0.05 on either side, so an expected 1 accepts any value from 0.95 to 1.05.
	/// </summary>
	protected static void Near(float expected, float actual) { Assert.InRange(actual, expected - .05f, expected + .05f); }
	protected static void Level(string name) { Assert.Equal(name, Application.loadedLevelName); }
	protected static void Speed(float scale) { Assert.Equal(scale, Time.timeScale); }

	protected static GameObject Ui(string name, string tag = null, GameObject parent = null)
	{
		var go = Obj(name, tag, parent);
		Add<UIButton>(go); Add<UISprite>(go); Add<Animator>(go);
		return go;
	}

	// The pause button is kept across scenes, as the UI root is; a pause manager is in each run.
	protected static PauseButton PauseUi() { PauseButton b = null; Build(() => b = Add<PauseButton>(Ui("pause_button", "pause_button", Kept("ui")))); return b; }
	protected static PauseManager Pauser() { return Add<PauseManager>(Obj("pause_manager", "pause_manager")); }

	protected static readonly string[] Stages = { "locked_center", "unlocked_center", "smoke_center", "locked_right", "unlocked_right", "smoke_right", "endless_stage", "smoke_endless" };
	/// <summary>
	/// Tags are listed in Stages order, not in creation order. For example, if only smoke_right and
	/// unlocked_center have objects, the result is "unlocked_center smoke_right".
	/// </summary>
	protected static string Shown() { return string.Join(" ", Stages.Where(t => GameObject.FindWithTag(t) != null)); }
	/// <summary>
	/// This needs stage_ui to be active in the hierarchy, because GetComponentsInChildren finds
	/// nothing under an inactive object.
	/// </summary>
	protected static bool ButtonsOn() { return GameObject.FindWithTag("stage_ui").GetComponentInChildren<UIButton>().enabled; }

	// The select scene for the saved progress.
	protected static StageUnlockManager Select(int max, int current)
	{
		// Both values are written before the load is requested, so they are already stored when
		// the built scene's scripts read them.
		PlayerPrefs.SetInt("maxClearNum", max);
		PlayerPrefs.SetInt("currentClearNum", current);
		StageUnlockManager manager = null;
		Load("select", () =>
		{
			Sound("cb_se_stageunlock");
			var ui = Obj("stage_ui", "stage_ui");
			Ui("stage", null, ui);
			Add<OffButton>(Obj("stages"), "stageRoot", ui);
			// smoke_endless comes after endless_stage in Stages, so Find can already see its
			// parent when it is built.
			foreach (var t in Stages) { Obj(t, t, t == "smoke_endless" ? Find("endless_stage") : null); }
			manager = Add<StageUnlockManager>(Obj("unlock"), "delay", 1f);
			Add<AudioSource>(manager.gameObject);
		});
		// manager is set only inside the build action, so it is non-null here only if the load has
		// already run that action.
		return manager;
	}

	// Left, middle ("center") and right pieces, half, one and half a unit wide.
	protected static GameObject PlatformPrefab()
	{
		Func<string, float, GameObject> piece = (side, x) => Prefab("p_" + side, go =>
		{
			go.transform.position = new Vector3(x, 0, 0);
			// The pieces sit at x = -0.5, 0 and 0.5. The middle piece has a scale of 1 and the two
			// ends a scale of 0.5.
			go.transform.localScale = new Vector3(x == 0 ? 1 : .5f, 1, 1);
			Add<MeshRenderer>(go);
		});
		return Prefab("platform", go => Add<Platform>(Add<BoxCollider2D>(go).gameObject, "leftPrefab", piece("left", -.5f), "middlePrefab", piece("center", 0), "rightPrefab", piece("right", .5f)));
	}

	/// <summary>
	/// Single throws unless exactly one direct child's name contains part.
	/// </summary>
	protected static Transform Piece(Component platform, string part) { return platform.transform.Cast<Transform>().Single(t => t.name.Contains(part)); }

	// The stage set manager with its right and left edges, and what the sets use.
	protected static StageSetEventHandler[] SetScene(List<GameObject> prefabs, params int[] data)
	{
		var edges = new List<StageSetEventHandler>();
		Build(() =>
		{
			Obj("scroll", "scroll_object"); Obj("pigs", "pigs"); Pool("friend_pig_pool"); Pool("platform_pool");
			var m = Obj("sets", "stage_set_manager");
			Add<StageSetManager>(m, "setPrefabs", prefabs, "setData", data.ToList(), "offsetX", 10f);
			for (int i = 0; i < 2; i++)
			{
				var edge = Obj("edge", null, m);
				// The loop puts edge i = 0 at x = 20 and edge i = 1 at x = -20, and gives them the
				// Direction values 0 and 1 in that order.
				edge.transform.position = new Vector3(20 - 40 * i, 0, 0);
				edges.Add(Add<StageSetEventHandler>(edge, "directionType", (StageSetEventHandler.Direction)i));
			}
		});
		Frame();
		return edges.ToArray();
	}

	protected static GameObject Terminal(GameObject set) { return Col(Obj("terminal_right", null, Add<TerminalBase>(Obj("terminal", null, set)).gameObject)).gameObject; }
	/// <summary>
	/// set0 is left out of the list.
	/// </summary>
	protected static List<string> Sets() { return Find("scroll").transform.Cast<Transform>().Select(t => t.name).Where(n => n != "set0").ToList(); }

	protected static void Touch(TouchPhase phase, float x)
	{
		// Clearing first leaves exactly one touch per frame, always at y = 300.
		PlayerLoop.Touches.Clear();
		PlayerLoop.Touches.Add(new Touch { phase = phase, position = new Vector2(x, 300) });
		Frame();
	}

	protected static Seen SwipeScene()
	{
		Seen gc = null;
		Build(() => { gc = Machine("GameController", "start SWIPE_BACK back"); Pauser(); Obj("pause_button", "pause_button"); Add<Swipe>(Obj("swipe")); });
		Frame();
		return gc;
	}
}
