// Small working replacement for PlayMaker (the PlayMakerFSM component, its state machine and actions), written
// from the game's calls; no part of the game. The host builds each machine in code as the editor would:
//   var fsm = go.AddComponent<PlayMakerFSM>().Fsm;
//   fsm.AddState("patrol", new NavigatorAction { action = NavigatorAction.Action.PatrolWaypoints }, new LOSConeIsVisible { ... });
//   fsm.AddTransition("patrol", "SEEN", "chase");   // the first state added is the start state
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using HutongGames.PlayMaker;

/// <summary>Runs one state machine on its GameObject: enters the start state at Start, updates the state's actions each frame.</summary>
public class PlayMakerFSM : MonoBehaviour
{
	[SerializeField] Fsm fsm = new Fsm();

	public PlayMakerFSM() { fsm.owner = this; }

	public Fsm Fsm { get { return fsm; } }

	public void SendEvent(string eventName) { fsm.Event(eventName); }

	void Awake() { fsm.owner = this; }  // a copy made by Instantiate owns its copied machine
	void Start() { fsm.Start(); }
	void Update() { fsm.Update(); }
}

namespace HutongGames.PlayMaker
{
	/// <summary>Named states, each with its actions and its event -> state transitions; the first is the start state.</summary>
	[Serializable]
	public class Fsm
	{
		[Serializable]
		class FsmState
		{
			public string name;
			public List<FsmStateAction> actions = new List<FsmStateAction>();
			public List<Transition> transitions = new List<Transition>();
		}

		[Serializable]
		class Transition { public string eventName, toState; }

		[SerializeField] List<FsmState> states = new List<FsmState>();

		internal PlayMakerFSM owner;
		FsmState _active;
		int _changes;  // counts state entries, so a pass over actions stops once one of them moved the machine on

		public string ActiveStateName { get { return _active != null ? _active.name : null; } }

		// ---- building (the host, as the editor would) -------------------------------------------

		static readonly Type[] Variables = { typeof(FsmFloat), typeof(FsmInt), typeof(FsmBool), typeof(FsmGameObject), typeof(FsmOwnerDefault) };

		/// <summary>Adds a state with its actions. As in the editor, every unset variable field of an action gets an
		/// empty variable (events stay null, which is "none").</summary>
		public void AddState(string name, params FsmStateAction[] actions)
		{
			foreach (FsmStateAction a in actions)
				foreach (FieldInfo f in a.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
					if (Array.IndexOf(Variables, f.FieldType) >= 0 && f.GetValue(a) == null) f.SetValue(a, Activator.CreateInstance(f.FieldType));
			states.Add(new FsmState { name = name, actions = new List<FsmStateAction>(actions) });
		}

		public void AddTransition(string fromState, string eventName, string toState)
		{
			Find(fromState).transitions.Add(new Transition { eventName = eventName, toState = toState });
		}

		FsmState Find(string name)
		{
			FsmState s = states.Find(x => x.name == name);
			if (s == null) throw new ArgumentException("The FSM on " + (owner != null ? owner.name : "?") + " has no state '" + name + "'");
			return s;
		}

		// ---- running ----------------------------------------------------------------------------

		internal void Start() { if (_active == null) Reinitialize(); }

		/// <summary>Back to the start state (entered again).</summary>
		public void Reinitialize() { if (states.Count > 0) Enter(states[0]); }

		/// <summary>Follows the current state's transition for the event at once; a null or unknown event does nothing.</summary>
		public void Event(FsmEvent fsmEvent) { if (fsmEvent != null) Event(fsmEvent.Name); }
		public void Event(string eventName)
		{
			if (_active == null) return;
			Transition t = _active.transitions.Find(x => x.eventName == eventName);
			if (t != null) Enter(Find(t.toState));
		}

		/// <summary>The owner's GameObject (no action here is set to another object).</summary>
		public GameObject GetOwnerDefaultTarget(FsmOwnerDefault ownerDefault)
		{
			return ownerDefault == null || ownerDefault.OwnerOption == OwnerDefaultOption.UseOwner ? owner.gameObject : ownerDefault.GameObject.Value;
		}

		void Enter(FsmState state)
		{
			int entry = ++_changes;
			_active = state;
			foreach (FsmStateAction a in state.actions) { a.Fsm = this; a.Finished = false; }
			foreach (FsmStateAction a in state.actions)
			{
				a.OnEnter();
				if (_changes != entry) return;
			}
			SendFinishedIfDone();
		}

		internal void Update()
		{
			if (_active == null) return;
			int entry = _changes;
			foreach (FsmStateAction a in _active.actions)
			{
				if (!a.Finished) a.OnUpdate();
				if (_changes != entry) return;
			}
			SendFinishedIfDone();
		}

		void SendFinishedIfDone()
		{
			if (_active.actions.TrueForAll(a => a.Finished)) Event(FsmEvent.Finished);
		}
	}

	/// <summary>An action of a state: OnEnter on entry, then OnUpdate each frame until it calls Finish().</summary>
	[Serializable]
	public class FsmStateAction
	{
		public Fsm Fsm { get; internal set; }
		internal bool Finished;

		/// <summary>Sets the defaults (the editor calls it when the action is added; the host may too).</summary>
		public virtual void Reset() { }
		public virtual void OnEnter() { }
		public virtual void OnUpdate() { }
		public void Finish() { Finished = true; }
	}
}
