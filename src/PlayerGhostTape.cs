using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

using Protein;

namespace Game
{
	/// <summary>
	/// The player's position of every frame of a run, up to a capacity; a tape that ran full holds an incomplete run.
	/// </summary>
	public class PlayerGhostTape
	{
		/// <summary>Ten minutes at 60 frames per second.</summary>
		public const int DefaultCapacity = 36000;

		private List<Vector2> _positions = new List<Vector2>();
		private int _capacity;

		public PlayerGhostTape(int capacity)
		{
			_capacity = capacity;
		}

		public bool IsFull
		{
			// A capacity of zero or less makes the tape full from the start, so Add ignores every
			// frame.
			get { return _positions.Count >= _capacity; }
		}

		public bool IsEmpty
		{
			get { return _positions.Count == 0; }
		}

		/// <summary>The number of frames on the tape.</summary>
		public int Count
		{
			get { return _positions.Count; }
		}

		/// <summary>The player's position of a frame of the run.</summary>
		public Vector2 this[int frame]
		{
			get { return _positions[frame]; }
		}

		/// <summary>
		/// Appends a frame; ignored once the tape is full.
		/// </summary>
		public void Add(Vector2 position)
		{
			if (!IsFull)
			{
				_positions.Add(position);
			}
		}

		/// <summary>
		/// Replaces the other tape's content by this one's.
		/// </summary>
		public void CopyTo(PlayerGhostTape dest)
		{
			// Capacity only grows here, so the copy reports full only if it was at least as full
			// as this tape.
			dest._capacity = Math.Max(dest._capacity, _positions.Count);
			dest._positions.Clear();
			dest._positions.AddRange(_positions);
		}

		public void Load(BinaryReaderAdapter reader)
		{
			int version = -1;

			// A block that isn't accepted is skipped and leaves the tape unchanged.
			if (!reader.BeginBlock("PlayerGhostTape", ref version))
			{
				reader.SkipBlock();
				return;
			}

			_positions.Clear();
			int count = reader.ReadInt32();
			// Capacity grows to the stored count so every frame fits. A tape saved full reloads
			// full.
			_capacity = Math.Max(_capacity, count);

			// A negative count runs no iterations and leaves the tape empty.
			for (int i = 0; i < count; i++)
			{
				float x = reader.ReadSingle();
				float y = reader.ReadSingle();
				_positions.Add(new Vector2(x, y));
			}

			reader.EndBlock();
		}

		public void Save(BinaryWriterAdapter writer)
		{
			// Version 1 layout: an Int32 count followed by an X and a Y float per frame. 36000
			// frames take 4 + 288000 bytes inside the block.
			writer.BeginBlock("PlayerGhostTape", 1);

			writer.Write(_positions.Count);

			for (int i = 0; i < _positions.Count; i++)
			{
				writer.Write(_positions[i].X);
				writer.Write(_positions[i].Y);
			}

			writer.EndBlock();
		}
	}
}
