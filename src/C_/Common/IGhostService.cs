namespace Game
{
	/// <summary>
	/// Records the player's run as a ghost. Nothing registers it yet; its readers skip the ghost without it.
	/// </summary>
	public interface IGhostService
	{
		GhostRecorder GhostRecorder { get; }
	}
}
