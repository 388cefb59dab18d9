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
public partial class DrawableGameObject : GameObject {
	public DrawableGameObject() { }
	public HashString FrameName { get; set; }
	public SpriteAnimationLoop Looptype { get; set; }
	public SpriteFlipping Flipping { get; set; }
	public AxisAlignedRotation Rotation { get; set; }
	public Vector2 Scale { get; set; }
	public Vector4 Tint { get; set; }
	public bool AbsoluteAnimationTiming { get; set; }
	public PaintBlendMode Blending { get; set; }
	public PaintDepthStencilMode DepthStencilMode { get; set; }
	public PaintSamplerStateMode SamplerMode { get; set; }
	public Sprite Sprite { get; set; }
	public SpriteSheet SpriteSheet { get; set; }
	public SpriteAnimatationController Animator { get; set; }
	public Texture2D Texture { get; set; }
	public bool IsPooled { get; set; }
	public PaintPass _passBase { get; set; }
	public void UpdatePass() { throw new NotImplementedException(); }
	public void PlayAnimation(HashString frameName) { throw new NotImplementedException(); }
	public void PlayAnimation(HashString frameName, SpriteAnimationLoop loop) { throw new NotImplementedException(); }
}
}
