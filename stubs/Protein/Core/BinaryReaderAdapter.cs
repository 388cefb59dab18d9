// SKELETON (generated): replace with the real stand-in
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Protein.Graphics;
using System.Drawing.Design;

namespace Protein {
public partial class BinaryReaderAdapter : IDisposable {
	public BinaryReaderAdapter(BinaryReader r) { }
	public Stream Stream { get; set; }
	public bool BeginBlock(string name, ref int version) { throw new NotImplementedException(); }
	public void EndBlock() { throw new NotImplementedException(); }
	public void SkipBlock() { throw new NotImplementedException(); }
	public bool ReadBool() { throw new NotImplementedException(); }
	public int ReadInt32() { throw new NotImplementedException(); }
	public float ReadSingle() { throw new NotImplementedException(); }
	public HashString ReadHashString() { throw new NotImplementedException(); }
	public void Dispose() { throw new NotImplementedException(); }
}
}
