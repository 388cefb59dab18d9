// Stands in for the Protein engine's InputScheme: logical names (one or more bindings each) read once per update,
// with click, hold and release tracking and how long ago / how long they were pressed.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Protein {
/// <summary>A set of logical inputs, each fed by the bindings added under its name.</summary>
public class InputScheme {
	class Entry {
		public readonly List<InputBinding> Bindings = new List<InputBinding>();
		public InputBindingState State = InputBindingState.Empty;
		public float Value;
		public float PressedMilliseconds;
		public float ClickedMilliseconds = float.MaxValue;
	}

	readonly Dictionary<string, Entry> _entries = new Dictionary<string, Entry>();

	public void Add(InputBinding b) {
		Entry e;
		if (!_entries.TryGetValue(b.Name, out e)) _entries.Add(b.Name, e = new Entry());
		e.Bindings.Add(b);
	}

	/// <summary>Reads every binding: a name is held while any of its bindings is; its value is the largest in magnitude.</summary>
	public void Update(GameTime gt) {
		float ms = (float)gt.ElapsedGameTime.TotalMilliseconds;
		foreach (Entry e in _entries.Values) {
			bool pressed = false;
			float value = 0f;
			foreach (InputBinding b in e.Bindings) {
				bool p; float v;
				b.Read(b.GetPadState(), out p, out v);
				pressed |= p;
				if (Math.Abs(v) > Math.Abs(value)) value = v;
			}
			bool clicked = pressed && !e.State.Pressed;
			e.PressedMilliseconds = pressed ? (clicked ? 0f : e.PressedMilliseconds + ms) : 0f;
			e.ClickedMilliseconds = clicked ? 0f : (e.ClickedMilliseconds == float.MaxValue ? float.MaxValue : e.ClickedMilliseconds + ms);
			e.State = new InputBindingState { Clicked = clicked, Pressed = pressed, Released = !pressed };
			e.Value = value;
		}
	}

	public bool GetPressed(string name) { return GetState(name).Pressed; }
	public bool GetClicked(string name) { return GetState(name).Clicked; }
	/// <summary>True while the input is not held.</summary>
	public bool GetReleased(string name) { return GetState(name).Released; }

	/// <summary>The analog value (see the bindings), or its magnitude when <paramref name="absolute"/> is set.</summary>
	public float GetValue(string name, bool absolute = false) {
		Entry e;
		if (!_entries.TryGetValue(name, out e)) return 0f;
		return absolute ? Math.Abs(e.Value) : e.Value;
	}

	/// <summary>Milliseconds since the input last went down (float.MaxValue if it never did).</summary>
	public float GetClickedMilliseconds(string name) {
		Entry e;
		return _entries.TryGetValue(name, out e) ? e.ClickedMilliseconds : float.MaxValue;
	}

	/// <summary>Milliseconds the input has been held (0 while up).</summary>
	public float GetPressedMilliseconds(string name) {
		Entry e;
		return _entries.TryGetValue(name, out e) ? e.PressedMilliseconds : 0f;
	}

	public InputBindingState GetState(string name) {
		Entry e;
		return name != null && _entries.TryGetValue(name, out e) ? e.State : InputBindingState.Empty;
	}
}
}
