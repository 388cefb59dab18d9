// Stands in for XNA's Net packets (MonoGame has no Microsoft.Xna.Framework.Net): a writer that collects a packet's
// bytes and a reader that reads a received packet, both the plain binary format of BinaryWriter/BinaryReader.
using System.IO;

namespace Microsoft.Xna.Framework.Net {
/// <summary>Builds a packet; sending it hands over its bytes and empties the writer.</summary>
public class PacketWriter : BinaryWriter {
	public PacketWriter() : base(new MemoryStream()) { }

	public int Length { get { return (int)BaseStream.Length; } }
	public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

	/// <summary>The packet's bytes; the writer is left empty.</summary>
	internal byte[] TakeData() {
		Flush();
		var stream = (MemoryStream)BaseStream;
		byte[] data = stream.ToArray();
		stream.SetLength(0);
		return data;
	}
}

/// <summary>Reads a received packet from its start.</summary>
public class PacketReader : BinaryReader {
	public PacketReader() : base(new MemoryStream()) { }

	public int Length { get { return (int)BaseStream.Length; } }
	public int Position { get { return (int)BaseStream.Position; } set { BaseStream.Position = value; } }

	/// <summary>Replaces the content by a packet and rewinds.</summary>
	internal void SetData(byte[] data) {
		var stream = (MemoryStream)BaseStream;
		stream.SetLength(0);
		stream.Write(data, 0, data.Length);
		stream.Position = 0;
	}
}
}
