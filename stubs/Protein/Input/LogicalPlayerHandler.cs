// Stands in for the Protein engine's LogicalPlayerHandler: which pad (PlayerIndex) the logical player uses.
using Microsoft.Xna.Framework;

namespace Protein {
/// <summary>Maps the logical player to the pad that pressed start on the title screen.</summary>
public class LogicalPlayerHandler : Singleton<LogicalPlayerHandler> {
	PlayerIndex? _active;

	/// <summary>The pad of the logical player; pad one until a player was chosen.</summary>
	public PlayerIndex this[LogicalPlayerIndex i] { get { return _active ?? PlayerIndex.One; } }
	public bool HasActivePlayer { get { return _active.HasValue; } }
	/// <summary>Whether a profile is signed in on the active player's pad.</summary>
	public bool IsActivePlayerSignedIn { get { return _active.HasValue && GuideProxy.Instance.IsSignedIn(_active.Value); } }
	public void Reset() { _active = null; }
	public void SetActivePlayer(PlayerIndex p) { _active = p; }
}
}
