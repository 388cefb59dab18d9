// Stand-in for the Protein engine's BinaryReaderAdapter: reads the savegame's named, versioned blocks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Protein {
/// <summary>
/// Reads what <see cref="BinaryWriterAdapter"/> wrote. <see cref="BeginBlock"/> reads a block header and tells whether
/// it is the block asked for; <see cref="EndBlock"/> and <see cref="SkipBlock"/> leave the block at its end, skipping
/// whatever of it was not read (an unknown block, or data of a newer version).
/// </summary>
public partial class BinaryReaderAdapter : IDisposable {
	readonly BinaryReader _reader;
	readonly Stack<long> _ends = new Stack<long>();

	public BinaryReaderAdapter(BinaryReader r) { _reader = r; }

	/// <summary>The underlying stream, for data read straight from it inside a block.</summary>
	public Stream Stream => _reader.BaseStream;

	/// <summary>Reads the next block header; <paramref name="version"/> gets its version. False when its name differs.</summary>
	public bool BeginBlock(string name, ref int version) {
		string blockName = _reader.ReadString();
		version = _reader.ReadInt32();
		int length = _reader.ReadInt32();
		_ends.Push(Stream.Position + length);
		return blockName == name;
	}

	/// <summary>Leaves the current block at its end.</summary>
	public void EndBlock() {
		long end = _ends.Pop();
		if (Stream.Position < end) Stream.Position = end;
	}

	/// <summary>Skips the block whose header <see cref="BeginBlock"/> just read.</summary>
	public void SkipBlock() => EndBlock();

	public bool ReadBool() => _reader.ReadBoolean();
	public int ReadInt32() => _reader.ReadInt32();
	public float ReadSingle() => _reader.ReadSingle();
	public HashString ReadHashString() => new HashString(_reader.ReadString());

	public void Dispose() => _reader.Dispose();
}
}
