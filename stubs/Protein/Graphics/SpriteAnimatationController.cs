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
public partial class SpriteAnimatationController {
	public SpriteAnimatationController() { }
	public SpriteFrame Frame { get; set; }
	public SpriteFrame First { get; set; }
	public Texture2D Texture { get; set; }
	public bool Completed { get; set; }
	public Rectangle CollisionRectangle { get; set; }
	public Rectangle InteractionRectangle { get; set; }
	public void Play(SpriteAnimation a, SpriteAnimationLoop loop) { throw new NotImplementedException(); }
	public void Play(SpriteAnimation a, SpriteAnimationLoop loop, int x) { throw new NotImplementedException(); }
	public void Update(GameTime gt) { throw new NotImplementedException(); }
}
}
