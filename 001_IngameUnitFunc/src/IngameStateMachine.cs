using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Frame-stepped state machine used by the scene, the unit AI and several UI controllers.
/// States are registered by int id; Update runs the current state's update once and counts the
/// frames spent in that state. Switching exits the current state, enters the next one and restarts
/// the frame count at 0.
/// </summary>
public class IngameStateMachine
{
	public interface IState
	{
		int Id { get; }
		string Name { get; }
		void Enter();
		void Exit();
		void Update();
	}

	/// <summary>
	/// A state made of three callbacks, any of which may be null.
	/// </summary>
	class ActionState : IState
	{
		readonly Action onEnter;
		readonly Action onExit;
		readonly Action onUpdate;

		public ActionState(int id, string name, Action enter, Action exit, Action update)
		{
			Id = id;
			Name = name;
			onEnter = enter;
			onExit = exit;
			onUpdate = update;
		}

		public int Id { get; private set; }
		public string Name { get; private set; }
		public void Enter() { if (onEnter != null) onEnter(); }
		public void Exit() { if (onExit != null) onExit(); }
		public void Update() { if (onUpdate != null) onUpdate(); }
	}

	public const int NoState = -1;

	readonly Dictionary<int, IState> states = new Dictionary<int, IState>();
	IState current;
	int stateId = NoState;
	int switchCount;

	/// <summary>
	/// Logs every switch when set.
	/// </summary>
	public bool verbose = true;

	public int StateId { get { return stateId; } }

	public string StateName { get { return current != null ? current.Name : stateId.ToString(); } }

	/// <summary>
	/// Updates run in the current state so far, 0 during its first update.
	/// </summary>
	public int StateFrameCount { get; private set; }

	public void AddState(IState state)
	{
		states[state.Id] = state;
	}

	public void AddState(int id, string name, Action enter = null, Action exit = null, Action update = null)
	{
		AddState(new ActionState(id, name, enter, exit, update));
	}

	/// <summary>
	/// Switching to an id with no registered state leaves the machine idle under that id.
	/// </summary>
	public void SwitchState(int id)
	{
		IState next;
		states.TryGetValue(id, out next);

		if (verbose)
		{
			Debug.Log("IngameStateMachine: " + StateName + " -> " + (next != null ? next.Name : id.ToString()));
		}

		var prev = current;
		current = null;
		if (prev != null)
		{
			prev.Exit();
		}

		switchCount++;
		stateId = id;
		current = next;
		StateFrameCount = 0;

		if (next != null)
		{
			next.Enter();
		}
	}

	public void SwitchStateWithUpdate(int id)
	{
		SwitchState(id);
		Update();
	}

	public void SwitchStateIfOtherState(int id)
	{
		if (stateId != id)
		{
			SwitchState(id);
		}
	}

	public void ChangeState(int id)
	{
		SwitchState(id);
	}

	public void Update()
	{
		if (current == null)
		{
			return;
		}

		var count = switchCount;
		current.Update();

		// A switch made inside the update starts the new state at frame 0.
		if (count == switchCount)
		{
			StateFrameCount++;
		}
	}
}
