// Stands in for the difficulty type the game names as Microsoft.Xna.Framework.GamerServices.GameDifficulty (XNA 4.0 had
// none): a profile's preferred difficulty, ordered from easy to hard.
namespace Microsoft.Xna.Framework.GamerServices {
/// <summary>Game difficulty, ordered Easy &lt; Normal &lt; Hard.</summary>
public enum GameDifficulty {
	Easy,
	Normal,
	Hard,
}
}
