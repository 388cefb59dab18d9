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
public partial class PaintJob {
	public PaintBlendMode BlendMode { get; set; }
	public Color Color { get; set; }
	public PaintDepthStencilMode DepthStencilMode { get; set; }
	public Vector2 Origin { get; set; }
	public PaintPass Pass { get; set; }
	public Vector3 Position { get; set; }
	public PaintSamplerStateMode SamplerMode { get; set; }
	public Effect Shader { get; set; }
	public int ShaderTechnique { get; set; }
	public Rectangle TexFrame { get; set; }
	public Texture2D Texture { get; set; }
	public PaintJobTransformMode TransformMode { get; set; }
}
public partial class PaintJob<T> : PaintJob where T : PaintJob, new() {
	public static T FromPool() { throw new NotImplementedException(); }
}
}
