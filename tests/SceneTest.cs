// Objects, components with their serialized fields, and state machine graphs are made as the start makes them.
global using static StageScene;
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

	protected static bool Logged(string text) { return PlayerLoop.Log.Any(l => l.Contains(text)); }
}
