// Stands in for the Protein engine's input bindings: a logical name bound to a button, a thumbstick direction or a
// trigger of the pad a logical player holds (read with MonoGame's GamePad, which the keyboard drives through KeyBoard).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Protein {
/// <summary>The state of a logical input: clicked this frame, held, or up (released).</summary>
public struct InputBindingState {
	/// <summary>The state of an input that is not held.</summary>
	public static InputBindingState Empty { get { return new InputBindingState { Released = true }; } }
	/// <summary>Went down in this update.</summary>
	public bool Clicked { get; internal set; }
	/// <summary>Is held.</summary>
	public bool Pressed { get; internal set; }
	/// <summary>Is not held.</summary>
	public bool Released { get; internal set; }
}

/// <summary>Binds a logical name to one control of a logical player's pad.</summary>
public abstract class InputBinding {
	protected InputBinding(LogicalPlayerIndex player, string name, Buttons control, bool ignoreDeadzone) {
		Player = player; Name = name; Control = control; IgnoreDeadzone = ignoreDeadzone;
	}
	public LogicalPlayerIndex Player { get; private set; }
	public string Name { get; private set; }
	public Buttons Control { get; private set; }
	/// <summary>Reads the stick without MonoGame's dead zone.</summary>
	public bool IgnoreDeadzone { get; private set; }

	/// <summary>Reads the control: whether it counts as held, and its analog value.</summary>
	internal abstract void Read(GamePadState state, out bool pressed, out float value);

	internal GamePadState GetPadState() {
		return GamePad.GetState(LogicalPlayerHandler.Instance[Player], IgnoreDeadzone ? GamePadDeadZone.None : GamePadDeadZone.IndependentAxes);
	}
}

/// <summary>A digital button (A, B, Start, the d-pad...): value 1 while held.</summary>
public class GamePadButtonInputBinding : InputBinding {
	public GamePadButtonInputBinding(LogicalPlayerIndex i, string name, Buttons b, bool ignoreDeadzone = false) : base(i, name, b, ignoreDeadzone) { }

	internal override void Read(GamePadState state, out bool pressed, out float value) {
		pressed = state.IsButtonDown(Control);
		value = pressed ? 1f : 0f;
	}
}

/// <summary>A thumbstick direction or a trigger. The value is the signed stick axis of that direction
/// (X for left/right, Y for up/down, up positive) or the trigger's 0..1; held when pushed past half way that direction.</summary>
public class GamePadThumbStickInputBinding : InputBinding {
	const float PressThreshold = 0.5f;

	public GamePadThumbStickInputBinding(LogicalPlayerIndex i, string name, Buttons b, bool ignoreDeadzone = false) : base(i, name, b, ignoreDeadzone) { }

	internal override void Read(GamePadState state, out bool pressed, out float value) {
		float direction = 1f;
		switch (Control) {
			case Buttons.LeftThumbstickLeft: value = state.ThumbSticks.Left.X; direction = -1f; break;
			case Buttons.LeftThumbstickRight: value = state.ThumbSticks.Left.X; break;
			case Buttons.LeftThumbstickUp: value = state.ThumbSticks.Left.Y; break;
			case Buttons.LeftThumbstickDown: value = state.ThumbSticks.Left.Y; direction = -1f; break;
			case Buttons.RightThumbstickLeft: value = state.ThumbSticks.Right.X; direction = -1f; break;
			case Buttons.RightThumbstickRight: value = state.ThumbSticks.Right.X; break;
			case Buttons.RightThumbstickUp: value = state.ThumbSticks.Right.Y; break;
			case Buttons.RightThumbstickDown: value = state.ThumbSticks.Right.Y; direction = -1f; break;
			case Buttons.LeftTrigger: value = state.Triggers.Left; break;
			case Buttons.RightTrigger: value = state.Triggers.Right; break;
			default: value = state.IsButtonDown(Control) ? 1f : 0f; break;
		}
		pressed = value * direction > PressThreshold;
	}
}
}
