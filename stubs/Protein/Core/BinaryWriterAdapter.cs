// Stand-in for the Protein engine's BinaryWriterAdapter: writes the savegame's named, versioned blocks.
using System;
using System.Collections.Generic;
using System.IO;

namespace Protein {
/// <summary>
/// Writes values and named, versioned blocks. A block is its name (string), its version (int32) and the byte length
/// of its body (int32), then the body; blocks nest. The stream must be seekable (the length is written at EndBlock).
/// </summary>
public partial class BinaryWriterAdapter : IDisposable {
	readonly BinaryWriter _writer;
	readonly Stack<long> _blocks = new Stack<long>();

	public BinaryWriterAdapter(BinaryWriter w) { _writer = w; }

	/// <summary>The underlying stream, for data written straight to it inside a block.</summary>
	public Stream Stream {
		get {
			_writer.Flush();
			return _writer.BaseStream;
		}
	}

	public void BeginBlock(string name, int version) {
		_writer.Write(name);
		_writer.Write(version);
		_writer.Write(0);
		_writer.Flush();
		_blocks.Push(_writer.BaseStream.Position);
	}

	public void EndBlock() {
		_writer.Flush();
		Stream s = _writer.BaseStream;
		long start = _blocks.Pop(), end = s.Position;
		s.Position = start - 4;
		_writer.Write(checked((int)(end - start)));
		_writer.Flush();
		s.Position = end;
	}

	public void Write(int v) => _writer.Write(v);
	public void Write(float v) => _writer.Write(v);
	public void Write(bool v) => _writer.Write(v);
	public void Write(HashString v) => _writer.Write((string)v);

	public void Dispose() => _writer.Dispose();
}
}
