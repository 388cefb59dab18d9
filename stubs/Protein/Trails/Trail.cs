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
public partial class Trail : ITrail {
	public Trail() { }
	public bool Empty { get; set; }
	public Vector2 First { get; set; }
	public Vector2 Last { get; set; }
	public Vector2 Position { get; set; }
	public Vector2 Movement { get; set; }
	public float Duration { get; set; }
	public List<Vector2> Keys { get; set; }
	public TrailMode PlayMode { get; set; }
	public RectangleF Bounds { get; set; }
	public void Play(TrailMode mode) { throw new NotImplementedException(); }
	public void Update(GameTime gt) { throw new NotImplementedException(); }
	public void Move(Vector2 d) { throw new NotImplementedException(); }
	public void Copy(Trail t) { throw new NotImplementedException(); }
	public void Clear() { throw new NotImplementedException(); }
	public void DrawDiagnostics() { throw new NotImplementedException(); }
}
}
