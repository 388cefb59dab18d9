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
public partial class Sprite {
	public SpriteFrame Frame { get; set; }
	public Vector2 Position { get; set; }
	public Vector2 Scale { get; set; }
	public float Angle { get; set; }
	public RectangleF GetBounds(RectangleF r, AxisAlignedRotation rotation, SpriteFlipping flipping) { throw new NotImplementedException(); }
	public static RectangleF GetBounds(SpriteFrame frame, RectangleF r, Vector2 position, Vector2 scale, AxisAlignedRotation rotation, SpriteFlipping flipping) { throw new NotImplementedException(); }
}
}
