using Microsoft.Xna.Framework.GamerServices;

namespace Game
{
	/// <summary>
	/// The difficulty being played; offered by Game1.
	/// </summary>
	public interface IGameDifficultyService
	{
		/// <summary>The difficulty being played.</summary>
		GameDifficulty GameDifficulty { get; }

		/// <summary>True if the difficulty being played lies within min..max (both included).</summary>
		bool IsInsideGameDifficulty(GameDifficulty min, GameDifficulty max);
	}
}
