// Stands in for XNA's GamerServices gamers (MonoGame has none): one local profile, signed in on player one, not a guest,
// its gamertag the user's name, with every privilege and no friends.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Microsoft.Xna.Framework.GamerServices {
/// <summary>A gamer profile.</summary>
public abstract class Gamer {
	static SignedInGamerCollection _signedIn;

	public string Gamertag { get; protected set; }
	public string DisplayName { get { return Gamertag; } }
	public object Tag { get; set; }

	/// <summary>The profiles signed in on this machine: the local profile on player one.</summary>
	public static SignedInGamerCollection SignedInGamers {
		get {
			if (_signedIn == null) {
				string name = Environment.UserName;
				_signedIn = new SignedInGamerCollection(new List<SignedInGamer> { new SignedInGamer(string.IsNullOrEmpty(name) ? "Player" : name, PlayerIndex.One) });
			}
			return _signedIn;
		}
	}

	public override string ToString() { return Gamertag; }
}

/// <summary>What a profile may do.</summary>
public sealed class GamerPrivileges {
	public bool AllowCommunication { get; internal set; }
	public bool AllowOnlineSessions { get; internal set; }
	public bool AllowPurchaseContent { get; internal set; }
}

/// <summary>A profile signed in on a pad.</summary>
public sealed class SignedInGamer : Gamer {
	internal SignedInGamer(string gamertag, PlayerIndex playerIndex) {
		Gamertag = gamertag;
		PlayerIndex = playerIndex;
		Privileges = new GamerPrivileges { AllowCommunication = true, AllowOnlineSessions = true, AllowPurchaseContent = true };
		PreferredDifficulty = GameDifficulty.Normal;
	}

	public PlayerIndex PlayerIndex { get; private set; }
	public bool IsGuest { get { return false; } }
	public GamerPrivileges Privileges { get; private set; }
	/// <summary>The difficulty the profile prefers.</summary>
	public GameDifficulty PreferredDifficulty { get; set; }
	/// <summary>The profile's friends (a local profile has none).</summary>
	public FriendCollection GetFriends() { return new FriendCollection(new List<FriendGamer>()); }
}

/// <summary>The signed-in profiles, also by pad.</summary>
public sealed class SignedInGamerCollection : ReadOnlyCollection<SignedInGamer> {
	internal SignedInGamerCollection(IList<SignedInGamer> list) : base(list) { }
	/// <summary>The profile signed in on a pad, or null.</summary>
	public SignedInGamer this[PlayerIndex index] {
		get { foreach (SignedInGamer g in this) if (g.PlayerIndex == index) return g; return null; }
	}
}

/// <summary>A friend of a profile.</summary>
public sealed class FriendGamer : Gamer {
	internal FriendGamer(string gamertag) { Gamertag = gamertag; }
}

/// <summary>A profile's friends.</summary>
public sealed class FriendCollection : ReadOnlyCollection<FriendGamer> {
	internal FriendCollection(IList<FriendGamer> list) : base(list) { }
}
}
