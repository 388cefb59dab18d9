// Stands in for the Protein engine's Mouse component. The game reads no mouse state (its menus are driven by the pad),
// so the component only takes its place among the game's components.
using Microsoft.Xna.Framework;

namespace Protein {
/// <summary>The engine's mouse component; nothing of the game reads it.</summary>
public class Mouse : Singleton<Mouse>, IGameComponent {
	public void Initialize() { }
}
}
