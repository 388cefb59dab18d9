// Stands in for the Protein engine's KeyBoard component, and is the home of the gamepad stand-in: every update it reads
// the keyboard and feeds the virtual pad (VirtualGamePad), which MonoGame's GamePad reads like an Xbox 360 pad.
// Key map: arrows = d-pad and left stick, Space = A, Backspace = B, X = X, Y = Y, Enter = Start, Tab = Back,
// Q = left trigger, E = right trigger.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;

namespace Protein {
/// <summary>The keyboard component: drives the virtual pad from the keyboard.</summary>
public class KeyBoard : Singleton<KeyBoard>, IGameComponent, IUpdateable {
	static readonly Keys[] ButtonKeys = { Keys.Space, Keys.Back, Keys.X, Keys.Y, Keys.Tab, Keys.Enter, Keys.Up, Keys.Down, Keys.Left, Keys.Right };
	static readonly int[] Buttons = { VirtualGamePad.A, VirtualGamePad.B, VirtualGamePad.X, VirtualGamePad.Y, VirtualGamePad.Back,
		VirtualGamePad.Start, VirtualGamePad.DPadUp, VirtualGamePad.DPadDown, VirtualGamePad.DPadLeft, VirtualGamePad.DPadRight };

	IntPtr _pad;
	// Keys held while the Guide had the keyboard (typing, closing it with Enter) count only once released.
	readonly HashSet<Keys> _suppressed = new HashSet<Keys>();

	/// <summary>Attaches the virtual pad for the game being initialized.</summary>
	public void Initialize() { _pad = VirtualGamePad.Attach(); }

	public void Update(GameTime gameTime) {
		if (_pad == IntPtr.Zero) return;
		KeyboardState keys = Keyboard.GetState();
		_suppressed.RemoveWhere(k => keys.IsKeyUp(k));
		if (Guide.IsVisible) _suppressed.UnionWith(keys.GetPressedKeys());
		Func<Keys, bool> down = k => keys.IsKeyDown(k) && !_suppressed.Contains(k);

		for (int i = 0; i < ButtonKeys.Length; i++) VirtualGamePad.SetButton(_pad, Buttons[i], down(ButtonKeys[i]));
		VirtualGamePad.SetAxis(_pad, VirtualGamePad.LeftX, Axis(down(Keys.Left), down(Keys.Right)));
		VirtualGamePad.SetAxis(_pad, VirtualGamePad.LeftY, Axis(down(Keys.Up), down(Keys.Down)));
		VirtualGamePad.SetAxis(_pad, VirtualGamePad.TriggerLeft, down(Keys.Q) ? short.MaxValue : short.MinValue);
		VirtualGamePad.SetAxis(_pad, VirtualGamePad.TriggerRight, down(Keys.E) ? short.MaxValue : short.MinValue);
		VirtualGamePad.Commit();
	}

	static short Axis(bool negative, bool positive) {
		return positive == negative ? (short)0 : positive ? short.MaxValue : short.MinValue;
	}

	public bool Enabled { get { return true; } }
	public int UpdateOrder { get { return 0; } }
	public event EventHandler<EventArgs> EnabledChanged { add { } remove { } }
	public event EventHandler<EventArgs> UpdateOrderChanged { add { } remove { } }
}
}
