// Stand-in for the visual state machine package (PlayMakerFSM, HutongGames.PlayMaker): graphs are scene data, set in code.
using System;
using System.Collections.Generic;
using System.Linq;
using HutongGames.PlayMaker;
using UnityEngine;

namespace HutongGames.PlayMaker
{
	[Serializable]
	public class FsmState
	{
		public string Name { get; internal set; }
		internal readonly Dictionary<string, string> transitions = new Dictionary<string, string>();
	}

	[Serializable]
	public class Fsm
	{
		// The graph: states, the start state, and event -> next state (from one state, or from any).
		readonly Dictionary<string, FsmState> states = new Dictionary<string, FsmState>();
		readonly FsmState anyState = new FsmState { Name = "" };
		public string StartState;

		public FsmState ActiveState { get; internal set; }
		public FsmState PreviousActiveState { get; internal set; }
		public string ActiveStateName { get { return ActiveState == null ? "" : ActiveState.Name; } }

		public FsmState GetState(string name)
		{
			FsmState state;
			if (!states.TryGetValue(name, out state)) { states[name] = state = new FsmState { Name = name }; }
			return state;
		}

		public void AddTransition(string from, string eventName, string to)
		{
			GetState(to);
			(from == null ? anyState : GetState(from)).transitions[eventName] = to;
		}

		internal FsmState Next(string eventName)
		{
			string to;
			if (ActiveState.transitions.TryGetValue(eventName, out to) || anyState.transitions.TryGetValue(eventName, out to)) { return states[to]; }
			return null;
		}
	}
}

public class PlayMakerFSM : MonoBehaviour
{
	[SerializeField] Fsm fsm = new Fsm();

	public Fsm Fsm { get { return fsm; } }
	public string ActiveStateName { get { return fsm.ActiveStateName; } }

	void Start() { Begin(); }

	void Begin()
	{
		if (fsm.ActiveState == null && fsm.StartState != null) { Enter(fsm.GetState(fsm.StartState), null); }
	}

	// Each state's action in the game sends _OnChangeState to the object on entry.
	void Enter(FsmState state, FsmState previous)
	{
		fsm.PreviousActiveState = previous;
		fsm.ActiveState = state;
		SendMessage("_OnChangeState", null, SendMessageOptions.DontRequireReceiver);
	}

	// An event with no transition from the active state does nothing.
	public void SendEvent(string eventName)
	{
		Begin();
		if (fsm.ActiveState == null) { return; }
		FsmState next = fsm.Next(eventName);
		if (next != null) { Enter(next, fsm.ActiveState); }
	}

	// Moves straight into a state, as the graph's own actions do.
	public void SetState(string stateName) { Begin(); Enter(fsm.GetState(stateName), fsm.ActiveState); }

	// A machine made inactive starts again from its start state.
	internal override void ActiveChanged(bool active)
	{
		if (!active) { fsm.ActiveState = null; fsm.PreviousActiveState = null; }
	}

	public static void BroadcastEvent(string eventName)
	{
		foreach (var machine in PlayerLoop.Live().SelectMany(g => g.GetComponents<PlayMakerFSM>())) { machine.SendEvent(eventName); }
	}
}
