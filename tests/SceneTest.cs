using System;
using System.Linq;
using UnityEngine;
using Xunit;

// The engine stand-in keeps one scene for the process, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts from an empty scene and fails if a script threw inside the engine's calls.
public abstract class SceneTest : IDisposable
{
	protected SceneTest() { PlayerLoop.Reset(); }

	public virtual void Dispose()
	{
		var errors = PlayerLoop.Errors.ToList();
		PlayerLoop.Reset();
		Assert.Empty(errors);
	}

	protected static GameObject Obj(string name, string tag = null, GameObject parent = null)
	{
		var go = new GameObject(name);
		if (tag != null) { go.tag = tag; }
		if (parent != null) { go.transform.parent = parent.transform; }
		return go;
	}

	// Adds a component with its serialized fields given as name, value pairs.
	protected static T Add<T>(GameObject go, params object[] fields) where T : Component
	{
		var c = go.GetComponent<T>() ?? go.AddComponent<T>();
		for (int i = 0; i + 1 < fields.Length; i += 2) { PlayerLoop.Set(c, (string)fields[i], fields[i + 1]); }
		return c;
	}

	// A state machine graph: the start state, then "from EVENT to" triples ("*" as from: any state).
	protected static PlayMakerFSM Fsm(GameObject go, string start, params string[] transitions)
	{
		var fsm = Add<PlayMakerFSM>(go);
		fsm.Fsm.StartState = start;
		foreach (var t in transitions)
		{
			var p = t.Split(' ');
			fsm.Fsm.AddTransition(p[0] == "*" ? null : p[0], p[1], p[2]);
		}
		return fsm;
	}

	protected static bool Logged(string text) { return PlayerLoop.Log.Any(l => l.Contains(text)); }
}
