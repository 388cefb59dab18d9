// Stands in for XNA's GamerServices Guide (MonoGame has none). The game is not bought: IsTrialMode answers true, and only
// a test's own SimulateTrialMode = false changes that; the marketplace never completes a purchase. The Guide's panels
// are not drawn: a message box completes with its focused button at the next update, keyboard input completes with what
// is typed into the game window when Enter is pressed (Escape cancels), the other panels close at the next update.
// While one is open IsVisible is true. GamerServicesComponent pumps it on the game thread, where callbacks run.
using System;
using System.Collections.Generic;
using System.Text;
using System.Threading;

namespace Microsoft.Xna.Framework.GamerServices {
/// <summary>Thrown when a Guide panel is asked for while one is open.</summary>
public class GuideAlreadyVisibleException : Exception {
	public GuideAlreadyVisibleException() : base("The Guide is already visible.") { }
}

/// <summary>The system panels: trial state, message boxes, keyboard input, sign-in, marketplace, messages.</summary>
public static class Guide {
	sealed class Panel : IAsyncResult {
		public AsyncCallback Callback;
		public bool IsKeyboard, Ready;
		public int? Button;
		public StringBuilder Text;
		ManualResetEvent _wait;
		public object AsyncState { get; set; }
		public bool IsCompleted { get; set; }
		public bool CompletedSynchronously { get { return false; } }
		public WaitHandle AsyncWaitHandle { get { lock (this) return _wait ?? (_wait = new ManualResetEvent(IsCompleted)); } }
		public void Complete() { lock (this) { IsCompleted = true; if (_wait != null) _wait.Set(); } }
	}

	static Panel _open;

	/// <summary>Whether the game runs as a trial; true (not bought) unless a test sets SimulateTrialMode to false.</summary>
	public static bool IsTrialMode { get { return SimulateTrialMode; } }
	public static bool SimulateTrialMode { get; set; } = true;
	/// <summary>Whether a panel is open.</summary>
	public static bool IsVisible { get { return _open != null; } }

	static Panel Open(Panel p) {
		if (_open != null) throw new GuideAlreadyVisibleException();
		return _open = p;
	}

	public static IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state) {
		return Open(new Panel { Button = focusButton, Ready = true, Callback = callback, AsyncState = state });
	}

	public static IAsyncResult BeginShowMessageBox(PlayerIndex player, string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state) {
		return BeginShowMessageBox(title, text, buttons, focusButton, icon, callback, state);
	}

	/// <summary>The button chosen (null when cancelled).</summary>
	public static int? EndShowMessageBox(IAsyncResult result) {
		var p = (Panel)result;
		p.AsyncWaitHandle.WaitOne();
		return p.Button;
	}

	public static IAsyncResult BeginShowKeyboardInput(PlayerIndex player, string title, string description, string defaultText, AsyncCallback callback, object state) {
		return Open(new Panel { IsKeyboard = true, Text = new StringBuilder(defaultText ?? string.Empty), Callback = callback, AsyncState = state });
	}

	/// <summary>The text typed (null when cancelled).</summary>
	public static string EndShowKeyboardInput(IAsyncResult result) {
		var p = (Panel)result;
		p.AsyncWaitHandle.WaitOne();
		return p.Text == null ? null : p.Text.ToString();
	}

	/// <summary>The sign-in panel; the local profile is always signed in, so it just closes.</summary>
	public static void ShowSignIn(int paneCount, bool onlineOnly) { Open(new Panel { Ready = true }); }
	/// <summary>The marketplace; it closes without a purchase.</summary>
	public static void ShowMarketplace(PlayerIndex player) { Open(new Panel { Ready = true }); }
	/// <summary>The message composer; it closes without sending (there is no network).</summary>
	public static void ShowComposeMessage(PlayerIndex player, string text, IEnumerable<Gamer> recipients) { Open(new Panel { Ready = true }); }

	/// <summary>Typing into the open keyboard panel (from the game window).</summary>
	internal static void OnTextInput(char c) {
		Panel p = _open;
		if (p == null || !p.IsKeyboard || p.Ready) return;
		if (c == '\r' || c == '\n') p.Ready = true;
		else if (c == '\x1b') { p.Text = null; p.Ready = true; }
		else if (c == '\b') { if (p.Text.Length > 0) p.Text.Length--; }
		else if (!char.IsControl(c)) p.Text.Append(c);
	}

	/// <summary>Closes a panel that has its answer and runs its callback.</summary>
	internal static void Update() {
		Panel p = _open;
		if (p == null || !p.Ready) return;
		_open = null;
		p.Complete();
		if (p.Callback != null) p.Callback(p);
	}
}

/// <summary>Pumps the gamer services: call Update once a frame on the game thread.</summary>
public static class GamerServicesDispatcher {
	public static void Update() { Guide.Update(); }
}

/// <summary>The component that pumps the gamer services and hands the window's typing to the Guide.</summary>
public class GamerServicesComponent : GameComponent {
	public GamerServicesComponent(Game game) : base(game) { }

	public override void Initialize() {
		Game.Window.TextInput += (s, e) => Guide.OnTextInput(e.Character);
		base.Initialize();
	}

	public override void Update(GameTime gameTime) {
		GamerServicesDispatcher.Update();
		base.Update(gameTime);
	}
}
}
