using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using Protein;

namespace Game
{
	/// <summary>
	/// Description of one level: its world asset, name, screenshot, rare collectables and medal times.
	/// </summary>
	public sealed class GameWorldInfo
	{
		/// <summary>
		/// Registered levels in the order their UIDs were first added. Replacing an entry keeps its
		/// index, so GetInfo indexes stay stable.
		/// </summary>
		private static List<GameWorldInfo> _infos = new List<GameWorldInfo>();

		private static readonly Vector4 PlatinColor = new Vector4(0.85f, 0.95f, 1.0f, 1.0f);
		private static readonly Vector4 GoldColor = new Vector4(1.0f, 0.84f, 0.0f, 1.0f);
		private static readonly Vector4 SilverColor = new Vector4(0.75f, 0.75f, 0.8f, 1.0f);
		private static readonly Vector4 BronzeColor = new Vector4(0.8f, 0.5f, 0.2f, 1.0f);

		/// <summary>
		/// Registers a level; a level already registered under the same UID is replaced.
		/// </summary>
		public static void AddInfo(GameWorldInfo item)
		{
			// A linear scan, so at most one entry exists per UID.
			for (int i = 0; i < _infos.Count; i++)
			{
				if (_infos[i].UID == item.UID)
				{
					_infos[i] = item;
					return;
				}
			}

			_infos.Add(item);
		}

		public static int GetInfoCount()
		{
			return _infos.Count;
		}

		/// <summary>
		/// Throws ArgumentOutOfRangeException for an index outside 0..GetInfoCount()-1.
		/// </summary>
		public static GameWorldInfo GetInfo(int index)
		{
			return _infos[index];
		}

		/// <summary>Asset name of the level's world (and the level's key in the statistics).</summary>
		public HashString UID { get; set; }

		/// <summary>LOC id of the level's name.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Name { get; set; }

		/// <summary>Sprite frame shown in the level select.</summary>
		[ContentSerializer(Optional = true)]
		public HashString Screenshot { get; set; }

		/// <summary>Position of the level in the playing order, from 0.</summary>
		[ContentSerializer(Optional = true)]
		public int LevelNr { get; set; }

		/// <summary>Number of rare collectables placed in the level.</summary>
		[ContentSerializer(Optional = true)]
		public int RareCollectableCount { get; set; }

		/// <summary>Whether a best run's ghost tape is kept.</summary>
		[ContentSerializer(Optional = true)]
		public bool RecordGhost { get; set; }

		/// <summary>Completion times (milliseconds) that earn each medal.</summary>
		[ContentSerializer(Optional = true)]
		public int TimeBronze { get; set; }

		[ContentSerializer(Optional = true)]
		public int TimeSilver { get; set; }

		[ContentSerializer(Optional = true)]
		public int TimeGold { get; set; }

		[ContentSerializer(Optional = true)]
		public int TimePlatin { get; set; }

		/// <summary>When set, completing the level at all earns the medal.</summary>
		[ContentSerializer(Optional = true)]
		public bool TimeBronzeJustComplete { get; set; }

		[ContentSerializer(Optional = true)]
		public bool TimeSilverJustComplete { get; set; }

		[ContentSerializer(Optional = true)]
		public bool TimeGoldJustComplete { get; set; }

		[ContentSerializer(Optional = true)]
		public bool TimePlatinJustComplete { get; set; }

		public GameWorldInfo()
		{
			// Defaults used when the asset omits these optional fields.
			UID = HashString.Empty;
			Name = HashString.Empty;
			Screenshot = HashString.Empty;
		}

		/// <summary>
		/// Colour of the best medal a run still earns at the given time (white when none):
		/// the same rules GameStatistic.Complete awards the medals by.
		/// </summary>
		public Vector4 GetTimeColor(int time, GameDifficulty difficulty)
		{
			// Checked from the best medal down, so the first match wins. Platin is only possible
			// at Normal difficulty or above. A JustComplete flag grants its medal whatever the
			// time. A time threshold left at its default of 0 matches only a time of 0 or less.
			// Example: TimeGold 60000, TimeSilver 90000 and time 75000 give silver.
			if (difficulty >= GameDifficulty.Normal && (time <= TimePlatin || TimePlatinJustComplete))
			{
				return PlatinColor;
			}

			if (time <= TimeGold || TimeGoldJustComplete)
			{
				return GoldColor;
			}

			if (time <= TimeSilver || TimeSilverJustComplete)
			{
				return SilverColor;
			}

			if (time <= TimeBronze || TimeBronzeJustComplete)
			{
				return BronzeColor;
			}

			// White means no medal.
			return Vector4.One;
		}
	}
}
