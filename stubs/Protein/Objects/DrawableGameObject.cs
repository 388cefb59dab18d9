// Stands in for the Protein engine's DrawableGameObject: a game object showing an animation of the world's sprite sheet,
// drawn through the Painter in the paint pass of its layer.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein.Graphics;

namespace Protein {

/// <summary>A game object drawn as a sprite animation named by <see cref="FrameName"/>.</summary>
public class DrawableGameObject : GameObject {
	HashString _frameName;
	PaintPass _pass;

	/// <summary>The pass the object draws in; set from its layer at initialization. Call <see cref="UpdatePass"/> after changing it.</summary>
	protected PaintPass _passBase;

	/// <summary>Creates an untinted, unscaled object.</summary>
	public DrawableGameObject() {
		Scale = Vector2.One;
		Tint = Vector4.One;
		Looptype = SpriteAnimationLoop.Repeat;
		Blending = PaintBlendMode.AlphaBlend;
		DepthStencilMode = PaintDepthStencilMode.ZRead;
		SamplerMode = PaintSamplerStateMode.LinearClamp;
	}

	/// <summary>Name of the animation shown; setting it plays the animation once the object is initialized.</summary>
	[ContentSerializer(Optional = true)]
	public HashString FrameName {
		get { return _frameName; }
		set {
			_frameName = value;
			if (Animator != null) PlayAnimation(value, Looptype);
		}
	}

	/// <summary>How <see cref="FrameName"/> is played.</summary>
	[ContentSerializer(Optional = true)]
	public SpriteAnimationLoop Looptype { get; set; }

	/// <summary>Mirroring of the sprite.</summary>
	[ContentSerializer(Optional = true)]
	public SpriteFlipping Flipping { get; set; }

	/// <summary>Rotation of the sprite in quarter turns.</summary>
	[ContentSerializer(Optional = true)]
	public AxisAlignedRotation Rotation { get; set; }

	/// <summary>Scale of the sprite.</summary>
	[ContentSerializer(Optional = true)]
	public Vector2 Scale { get; set; }

	/// <summary>Colour multiplied into the sprite (x, y, z, w = r, g, b, a).</summary>
	[ContentSerializer(Optional = true)]
	public Vector4 Tint { get; set; }

	/// <summary>Whether the animation runs on game time rather than from its start.</summary>
	[ContentSerializer(Optional = true)]
	public bool AbsoluteAnimationTiming { get; set; }

	/// <summary>Blend mode of the sprite.</summary>
	[ContentSerializer(Optional = true)]
	public PaintBlendMode Blending { get; set; }

	/// <summary>Depth mode of the sprite.</summary>
	[ContentSerializer(Optional = true)]
	public PaintDepthStencilMode DepthStencilMode { get; set; }

	/// <summary>Sampler mode of the sprite.</summary>
	[ContentSerializer(Optional = true)]
	public PaintSamplerStateMode SamplerMode { get; set; }

	/// <summary>The sprite placed at the object's position with the current frame.</summary>
	public Sprite Sprite { get; private set; }

	/// <summary>The world's sprite sheet.</summary>
	public SpriteSheet SpriteSheet { get; private set; }

	/// <summary>Plays the animations.</summary>
	public SpriteAnimatationController Animator { get; private set; }

	/// <summary>Texture of the current animation.</summary>
	public Texture2D Texture { get { return Animator == null ? null : Animator.Texture; } }

	/// <summary>Whether the object belongs to a pool of its world.</summary>
	[ContentSerializerIgnore]
	public bool IsPooled { get; set; }

	/// <summary>Makes a change of <see cref="_passBase"/> take effect.</summary>
	protected void UpdatePass() { _pass = _passBase; }

	/// <summary>Plays an animation with the object's loop type.</summary>
	protected void PlayAnimation(HashString frameName) { PlayAnimation(frameName, Looptype); }

	/// <summary>Plays an animation of the sprite sheet.</summary>
	public void PlayAnimation(HashString frameName, SpriteAnimationLoop loop) {
		if (Animator == null || HashString.IsNullOrEmpty(frameName)) return;
		Animator.Play(SpriteSheet[frameName], loop);
		SyncSprite();
	}

	/// <inheritdoc/>
	public override void Initialize() {
		base.Initialize();
		SpriteSheet = World.SpriteSheet;
		Sprite = new Sprite();
		Animator = new SpriteAnimatationController();
		_passBase = World.Map[LayerId].Pass;
		UpdatePass();
		PlayAnimation(FrameName, Looptype);
	}

	/// <inheritdoc/>
	public override void Reset() {
		base.Reset();
		PlayAnimation(FrameName, Looptype);
		SyncSprite();
	}

	/// <inheritdoc/>
	public override void Update(GameTime gameTime) {
		base.Update(gameTime);
		Animator.Update(gameTime);
		SyncSprite();
	}

	/// <inheritdoc/>
	public override void Draw() {
		base.Draw();
		SpriteFrame frame = Animator.Frame;
		if (frame == null) return;
		Painter.DrawSprite(PaintJobTransformMode.World, Animator.Texture, frame.TexFrame, TransformedPosition, Depth,
			new Color(Tint), Angle, frame.Pivot, Scale, Effects, Blending, DepthStencilMode, SamplerMode, _pass);
	}

	/// <inheritdoc/>
	public override void Copy(GameObject dest) {
		base.Copy(dest);
		var d = dest as DrawableGameObject;
		if (d == null) return;
		d.Looptype = Looptype;
		d.FrameName = FrameName;
		d.Flipping = Flipping;
		d.Rotation = Rotation;
		d.Scale = Scale;
		d.Tint = Tint;
		d.AbsoluteAnimationTiming = AbsoluteAnimationTiming;
		d.Blending = Blending;
		d.DepthStencilMode = DepthStencilMode;
		d.SamplerMode = SamplerMode;
	}

	// An object moved while inactive (reset to its start, a player respawned) is activated where it is now.
	internal override RectangleF GetActivationRectangle() {
		SyncSprite();
		return base.GetActivationRectangle();
	}

	float Angle { get { return (int)Rotation * MathHelper.PiOver2; } }

	SpriteEffects Effects {
		get {
			return Flipping == SpriteFlipping.None ? SpriteEffects.None : SpriteEffects.FlipHorizontally;
		}
	}

	// Places the sprite at the object with the animator's frame and keeps EditorBounds on the frame.
	void SyncSprite() {
		if (Sprite == null) return;
		Sprite.Frame = Animator.Frame;
		Sprite.Position = TransformedPosition;
		Sprite.Scale = Scale;
		Sprite.Angle = Angle;
		SpriteFrame f = Animator.Frame;
		if (f != null)
			EditorBounds = Sprite.GetBounds(new RectangleF(0, 0, f.TexFrame.Width, f.TexFrame.Height), Rotation, Flipping);
	}
}
}
