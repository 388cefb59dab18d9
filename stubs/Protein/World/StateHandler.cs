// Stands in for the Protein engine's StateHandler: a machine of named states with activate, deactivate, update and draw
// callbacks. A switch takes effect at the next update (so objects may switch in their constructors); Current and the
// elapsed time refer to the state that is active.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Protein {

/// <summary>A machine of named states.</summary>
public class StateHandler {
	sealed class State {
		public HashString Name;
		public Action<object> Activate;
		public Action Deactivate;
		public Action<GameTime> Update;
		public Action Draw;
	}

	readonly List<State> _states = new List<State>();
	State _current, _pending;
	object _pendingData;

	/// <summary>Name of the active state (empty before the first switch took effect).</summary>
	public HashString Current { get { return _current == null ? HashString.Empty : _current.Name; } }

	/// <summary>Milliseconds the active state has been updated.</summary>
	public float ElapsedMilliseconds { get; private set; }

	/// <summary>Seconds the active state has been updated.</summary>
	public float ElapsedSeconds { get { return ElapsedMilliseconds / 1000f; } }

	/// <summary>Registers a state; any callback may be null.</summary>
	public void Register(HashString name, Action<object> activate, Action deactivate = null, Action<GameTime> update = null, Action draw = null) {
		_states.Add(new State { Name = name, Activate = activate, Deactivate = deactivate, Update = update, Draw = draw });
	}

	/// <summary>Requests a switch to a registered state; the last request before the next update wins.</summary>
	public void Switch(HashString name, object data = null) {
		_pending = _states.Find(s => s.Name == name);
		if (_pending == null) throw new ArgumentException("StateHandler: no state registered as '" + (string)name + "'");
		_pendingData = data;
	}

	/// <summary>Applies a requested switch, updates the active state, then applies a switch it requested.</summary>
	public void Update(GameTime gt) {
		ApplySwitch();
		if (_current == null) return;
		ElapsedMilliseconds += (float)gt.ElapsedGameTime.TotalMilliseconds;
		if (_current.Update != null) _current.Update(gt);
		ApplySwitch();
	}

	/// <summary>Draws the active state.</summary>
	public void Draw() {
		if (_current != null && _current.Draw != null) _current.Draw();
	}

	void ApplySwitch() {
		for (int guard = 0; _pending != null && guard < 16; guard++) {
			State next = _pending;
			object data = _pendingData;
			_pending = null;
			_pendingData = null;
			if (_current != null && _current.Deactivate != null) _current.Deactivate();
			_current = next;
			ElapsedMilliseconds = 0;
			if (next.Activate != null) next.Activate(data);
		}
	}
}
}
