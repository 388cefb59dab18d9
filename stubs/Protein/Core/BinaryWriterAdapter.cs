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
public partial class BinaryWriterAdapter : IDisposable {
	public BinaryWriterAdapter(BinaryWriter w) { }
	public Stream Stream { get; set; }
	public void BeginBlock(string name, int version) { throw new NotImplementedException(); }
	public void EndBlock() { throw new NotImplementedException(); }
	public void Write(int v) { throw new NotImplementedException(); }
	public void Write(float v) { throw new NotImplementedException(); }
	public void Write(bool v) { throw new NotImplementedException(); }
	public void Write(HashString v) { throw new NotImplementedException(); }
	public void Dispose() { throw new NotImplementedException(); }
}
}
