using Microsoft.Xna.Framework;

namespace Game
{
	/// <summary>
	/// Records the player's positions of the current run onto a tape until stopped.
	/// </summary>
	public class GhostRecorder
	{
		/// <summary>The tape being recorded.</summary>
		public PlayerGhostTape Tape { get; set; }

		/// <summary>False once stopped.</summary>
		public bool IsRecording { get; private set; }

		public GhostRecorder()
		{
			// Recording starts as soon as the recorder is created.
			Tape = new PlayerGhostTape(PlayerGhostTape.DefaultCapacity);
			IsRecording = true;
		}

		/// <summary>
		/// Adds one frame's player position while recording.
		/// </summary>
		public void Record(Vector2 position)
		{
			// Tape is publicly settable and may be null. Calls after Stop are ignored.
			if (IsRecording && Tape != null)
			{
				Tape.Add(position);
			}
		}

		/// <summary>
		/// Ends the recording (the level is finished); the tape keeps what was recorded.
		/// </summary>
		public void Stop()
		{
			IsRecording = false;
		}
	}
}
