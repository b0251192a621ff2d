/*
 * Checks a MonoBehaviourEx script on a state machine: state changes call its _Start and _End
 * methods, delays wait on scaled time, Pause stops Update until Resume, and offsetting positions
 * leaves the input list unchanged.
 */
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ScriptBaseTests : SceneTest
{
	class Probe : MonoBehaviourEx
	{
		public readonly List<string> calls = new List<string>();
		public int updates;
		public void Update() { updates++; }
		void _StartRunRight() { calls.Add("start run_right"); }
		void _EndRunRight() { calls.Add("end run_right"); }
		void _StartRunLeft() { calls.Add("start run_left"); }
	}

	[Fact]
	public void J23_StateChangesDispatchDelaysRunOnScaledTimeAndPauseReachesScripts()
	{
		Probe probe = null;
		PlayMakerFSM fsm = null;
		PlayerLoop.Build(() =>
		{
			var go = Obj("pig");
			fsm = Fsm(go, "run_right", "run_right TURN run_left", "run_left BACK run_right");
			probe = Add<Probe>(go);
		});
		// The first frame enters run_right, which records "start run_right".
		PlayerLoop.Frame();
		fsm.SendEvent("TURN");
		// UNKNOWN has no transition from run_left, so nothing is added.
		fsm.SendEvent("UNKNOWN");
		Assert.Equal(new[] { "start run_right", "end run_right", "start run_left" }, probe.calls);

		bool ran = false;
		probe.ExecuteDelay(1f, () => ran = true);
		// At timeScale zero, two seconds of frames add no scaled time, so the one second delay
		// stays pending.
		Time.timeScale = 0f;
		PlayerLoop.Run(2f);
		Assert.False(ran);
		Time.timeScale = 1f;
		PlayerLoop.Run(1.1f);
		Assert.True(ran);

		// BACK leads from run_left to run_right.
		probe.SendEevnt("BACK");
		Assert.Equal("run_right", fsm.ActiveStateName);

		MonoBehaviourEx.Pause();
		int updates = probe.updates;
		PlayerLoop.Run(0.1f);
		Assert.Equal(updates, probe.updates);
		MonoBehaviourEx.Resume();
		PlayerLoop.Run(0.1f);
		Assert.True(probe.updates > updates);
	}

	[Fact]
	public void AddOffsetToPositionListReturnsANewList()
	{
		var probe = Add<Probe>(Obj("pig"));
		var input = new List<Vector3> { Vector3.zero, Vector3.one };
		var moved = probe.AddOffsetToPositionList(input, Vector3.up);
		Assert.Equal(new[] { Vector3.up, Vector3.one + Vector3.up }, moved);
		Assert.Equal(Vector3.zero, input[0]);
	}
}
