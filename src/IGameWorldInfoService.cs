namespace Game
{
	/// <summary>
	/// The levels of the game, in playing order; offered by Game1.
	/// </summary>
	public interface IGameWorldInfoService
	{
		/// <summary>The level list read from the "levels" asset.</summary>
		GameWorldInfoCollection GameWorldInfoCollection { get; }
	}
}
