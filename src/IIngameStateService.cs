using Microsoft.Xna.Framework.GamerServices;

using Protein;

namespace Game
{
	/// <summary>
	/// The running level's game state (pause, restart, switching between its sub states); offered by Ingame.
	/// </summary>
	public interface IIngameStateService
	{
		/// <summary>True unless the level is being played (paused, getting ready, completed).</summary>
		bool IsPaused { get; }

		/// <summary>Restarts the level from its start with the given difficulty.</summary>
		void RestartLevel(GameDifficulty difficulty);

		/// <summary>Switches the level's sub state ("game", "pause", "complete"...).</summary>
		void Switch(HashString targetStateName, object activateData, GameStateChangeDelegate changeDelegate, IGameStateTransition enterTransition, IGameStateTransition leaveTransition);
	}
}
