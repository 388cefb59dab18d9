// Stands in for the Protein engine's GuideProxy: the engine's face of XNA's GamerServices (stand-in in stubs/Xna):
// sign-in, trial state, message boxes, keyboard input, marketplace, gamertags and permissions.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace Protein {
/// <summary>Answers for the profiles and the Guide, by pad.</summary>
public class GuideProxy : Singleton<GuideProxy> {
	Game _game;

	/// <summary>Whether the game runs as a trial (not bought).</summary>
	public bool IsTrialMode { get { return Guide.IsTrialMode; } }
	/// <summary>Whether a Guide panel is open (the game pauses its states meanwhile).</summary>
	public bool IsVisible { get { return Guide.IsVisible; } }

	/// <summary>Adds the component that pumps the gamer services to the game.</summary>
	public void Initialize(Game game) {
		if (_game == game) return;
		_game = game;
		game.Components.Add(new GamerServicesComponent(game));
	}

	public SignedInGamer GetGamer(PlayerIndex p) { return Gamer.SignedInGamers[p]; }
	public bool IsSignedIn(PlayerIndex p) { return GetGamer(p) != null; }
	public bool IsGuest(PlayerIndex p) { SignedInGamer g = GetGamer(p); return g != null && g.IsGuest; }
	/// <summary>The gamertag on a pad, or an empty string when nobody is signed in there.</summary>
	public string GetGamertag(PlayerIndex p) { SignedInGamer g = GetGamer(p); return g != null ? g.Gamertag : string.Empty; }
	public GameDifficulty PreferredDifficulty(PlayerIndex p) { SignedInGamer g = GetGamer(p); return g != null ? g.PreferredDifficulty : GameDifficulty.Normal; }

	public bool AllowCommunication(PlayerIndex p) { SignedInGamer g = GetGamer(p); return g != null && g.Privileges.AllowCommunication; }
	/// <summary>Leaderboards need a non-guest profile that may take part in online sessions.</summary>
	public bool AllowLeaderboard(PlayerIndex p) { SignedInGamer g = GetGamer(p); return g != null && !g.IsGuest && g.Privileges.AllowOnlineSessions; }
	public bool AllowPurchaseContent(PlayerIndex p) { SignedInGamer g = GetGamer(p); return g != null && g.Privileges.AllowPurchaseContent; }

	public void ShowComposeMessage(PlayerIndex p, string text) { Guide.ShowComposeMessage(p, text, null); }
	public void ShowMarketplace(PlayerIndex p) { Guide.ShowMarketplace(p); }
	public void ShowSignIn(int panes, bool onlineOnly) { Guide.ShowSignIn(panes, onlineOnly); }

	public IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state) {
		return Guide.BeginShowMessageBox(title, text, buttons, focusButton, icon, callback, state);
	}
	public int? EndShowMessageBox(IAsyncResult result) { return Guide.EndShowMessageBox(result); }
	public IAsyncResult BeginShowKeyboardInput(PlayerIndex p, string title, string description, AsyncCallback callback, object state) {
		return Guide.BeginShowKeyboardInput(p, title, description, string.Empty, callback, state);
	}
	public string EndShowKeyboardInput(IAsyncResult result) { return Guide.EndShowKeyboardInput(result); }
}
}
