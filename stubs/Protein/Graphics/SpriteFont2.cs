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

namespace Protein.Graphics {
public partial class SpriteFont2 {
	public SpriteFont2(GraphicsDevice device, byte[] ttfData) { }
	public void DrawString(ref Context c) { throw new NotImplementedException(); }
}
public partial class SpriteFont2 {
	public partial struct Context {
		public Context() { }
		public PaintBlendMode Blending { get; set; }
		public Color Color { get; set; }
		public float Depth { get; set; }
		public PaintDepthStencilMode DepthStencilMode { get; set; }
		public bool DropShadowEnable { get; set; }
		public HorizontalAlignment HAlign { get; set; }
		public VerticalAlignment VAlign { get; set; }
		public bool LineColorEnable { get; set; }
		public PaintPass Pass { get; set; }
		public PaintSamplerStateMode SamplerMode { get; set; }
		public Vector2 Scale { get; set; }
		public Squeezing Squeezing { get; set; }
		public StringBuilder StringBuilder { get; set; }
		public RectangleF TargetRectangle { get; set; }
		public string Text { get; set; }
		public PaintJobTransformMode TransformMode { get; set; }
		public bool WordWrap { get; set; }
	}
}
}
