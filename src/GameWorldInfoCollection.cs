using System.Collections.Generic;
using Microsoft.Xna.Framework.Content;

using Protein;

namespace Game
{
	/// <summary>
	/// The levels of the game in playing order, read from the "levels" asset.
	/// </summary>
	public sealed class GameWorldInfoCollection
	{
		/// <summary>The levels in playing order.</summary>
		public List<GameWorldInfo> Worlds { get; set; }

		/// <summary>
		/// Computed from Worlds, so it is not read as a field of its own.
		/// </summary>
		[ContentSerializerIgnore]
		public int Count
		{
			get { return Worlds.Count; }
		}

		public GameWorldInfo this[int index]
		{
			get { return Worlds[index]; }
		}

		/// <summary>
		/// The level with the given UID, or null.
		/// </summary>
		public GameWorldInfo this[HashString uid]
		{
			get
			{
				// Linear search. With duplicate UIDs the first in playing order wins.
				for (int i = 0; i < Worlds.Count; i++)
				{
					if (Worlds[i].UID == uid)
					{
						return Worlds[i];
					}
				}

				return null;
			}
		}

		public GameWorldInfoCollection()
		{
			Worlds = new List<GameWorldInfo>();
		}
	}
}
