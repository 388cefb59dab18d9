// Stands in for the Protein engine's logical player numbers (the game knows one player).
namespace Protein {
/// <summary>A player as the game counts them, mapped to a pad by LogicalPlayerHandler.</summary>
public enum LogicalPlayerIndex {
	One,
}
}
