namespace Game
{
	/// <summary>
	/// Records the player's run as a ghost; <see cref="IngameGhost"/> is the game's, registered by <see cref="Ingame"/>.
	/// </summary>
	public interface IGhostService
	{
		/// <summary>
		/// Replaced by a new recorder at the start of each run, so read it again rather than
		/// keeping a reference.
		/// </summary>
		GhostRecorder GhostRecorder { get; }
	}
}
