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

	// The sound manager with its clips, and the clip it played last.
	protected static SEManager Sound(params string[] clips) { return Add<SEManager>(Obj("se", "sound_manager"), "sounds", clips.Select(c => new AudioClip { name = c }).ToList()); }
	protected static string Played(SEManager se) { var clip = se.GetComponent<AudioSource>().clip; return clip == null ? null : clip.name; }
}
