using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
	/// <summary>
	/// Draws a sprite's texture into a rectangle sized by Scale, with texture coordinates that
	/// scroll over time and repeat according to TileScale.
	/// </summary>
	[CreatorBrowsable]
	public class TexCoordObject : GameObject, IPaintPassableGameObject
	{
		private SpriteAnimation _spriteAnim;
		private HashString _frameName;
		private float _elapsedTime;

		private Vector2 _transformedPosition;

		/// <summary>
		/// Gets/sets the pass in which the object is painted.
		/// </summary>
		[Browsable(false)]
		[ContentSerializerIgnore]
		public PaintPass Pass
		{
			get;
			set;
		}

		/// <summary>
		/// Sets whether to animate texture-scrolling in edit mode.
		/// </summary>
		[Category("Editor")]
		[ContentSerializerIgnore]
		[Description("Sets whether to animate texture-scrolling in edit mode.")]
		public static bool AnimateInEditor
		{
			get;
			set;
		}

		/// <summary>
		/// Color: X=Red, Y=Green, Z=Blue, W=Alpha. Range must be between 0..1.
		/// </summary>
		[Category("Appearance:")]
		[ContentSerializer(Optional = true)]
		[Editor(typeof(Vector4ColorUITypeEditor), typeof(UITypeEditor))]
		[Description("Color: X=Red, Y=Green, Z=Blue, W=Alpha. Range must be between 0..1.")]
		public Vector4 Tint
		{
			get;
			set;
		}

		/// <summary>
		/// Name of the SpriteFrame to replay.
		/// This is one entry of the sprite sheet .xml file.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
		[Description("Name of the SpriteFrame to replay. This is one entry of the sprite sheet .xml file.")]
		public HashString FrameName
		{
			get { return _frameName; }
			set
			{
				_frameName = value;
				// Without a World, the animation is not resolved, and _spriteAnim keeps its
				// previous value.
				if (World != null)
				{
					_spriteAnim = World.SpriteSheet[_frameName];
				}
			}
		}

		/// <summary>
		/// Scaling: 1 = original, 2 = double size, 0.5 = half size.
		/// </summary>
		[Category("Appearance:")]
		[ContentSerializer(Optional = true)]
		[Description("Scaling: 1 = original, 2 = double size, 0.5 = half size.")]
		public Vector2 Scale
		{
			get;
			set;
		}

		/// <summary>
		/// Texture scrolling speed in Pixels per Second along the X and Y axis.
		/// </summary>
		[ContentSerializer(Optional = true)]
		[Description("Texture scrolling speed in Pixels per Second along the X and Y axis.")]
		public Vector2 ScrollSpeed
		{
			get;
			set;
		}

		/// <summary>
		/// Scaling of a single tile.
		/// </summary>
		[Category("Appearance:")]
		[ContentSerializer(Optional = true)]
		[Description("Scaling of a single tile.")]
		public Vector2 TileScale
		{
			get;
			set;
		}

		/// <summary>
		/// Specifies how the sprite should be blended.
		/// </summary>
		[Category("Material")]
		[ContentSerializer(Optional = true)]
		[Description("Specifies how the sprite should be blended.")]
		public PaintBlendMode Blending
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets how to use the depth buffer
		/// </summary>
		[Category("Material")]
		[ContentSerializer(Optional = true)]
		[Description("Gets/sets how to use the depth buffer")]
		public PaintDepthStencilMode DepthStencilMode
		{
			get;
			set;
		}

		/// <summary>
		/// Gets/sets how to sample texture data
		/// </summary>
		[Category("Material")]
		[ContentSerializer(Optional = true)]
		[Description("Gets/sets how to sample texture data")]
		public PaintSamplerStateMode SamplerMode
		{
			get;
			set;
		}

		public TexCoordObject()
		{
			LayerDepth = 0.5f;
			Tint = Vector4.One;
			ScrollSpeed = Vector2.Zero;
			Blending = PaintBlendMode.AlphaBlend;
			DepthStencilMode = PaintDepthStencilMode.Default;
			SamplerMode = PaintSamplerStateMode.LinearWrap;
			TileScale = Vector2.One;
			Scale = Vector2.One;
			Pass = PaintPass.Playing;
		}

		/// <summary>
		/// Initialize
		/// </summary>
		public override void Initialize()
		{
			base.Initialize();
			// Assigning FrameName to itself runs the setter again now that World is available, so
			// the animation gets resolved.
			FrameName = FrameName;
			_transformedPosition = TransformedPosition;
		}

		/// <summary>
		/// Reset
		/// </summary>
		public override void Reset()
		{
			base.Reset();
			// Scrolling restarts from the unscrolled texture.
			_elapsedTime = 0.0f;
			_transformedPosition = TransformedPosition;
		}

		/// <summary>
		/// Advances the texture-scrolling time.
		/// </summary>
		public override void Update(GameTime gameTime)
		{
			base.Update(gameTime);
			_elapsedTime = _elapsedTime + gameTime.ElapsedGameSeconds();
			_transformedPosition = TransformedPosition;
		}

		/// <summary>
		/// In edit-mode, updates the bounds to match the scales.
		/// </summary>
		public override void Editor_Update(GameTime gameTime)
		{
			base.Editor_Update(gameTime);
			// When AnimateInEditor is off, time is held at zero, so the texture is shown
			// unscrolled while editing.
			_elapsedTime = (AnimateInEditor ? _elapsedTime + gameTime.ElapsedGameSeconds() : 0.0f);
			_transformedPosition = TransformedPosition;
			// The bounds are the texture size times Scale. A 64x32 texture with Scale (2, 0.5)
			// gives 128x16.
			EditorBounds = new RectangleF(_transformedPosition.X, _transformedPosition.Y, _spriteAnim.Tex2D.Width * Scale.X, _spriteAnim.Tex2D.Height * Scale.Y);
		}

		public override void Editor_ResizeBounds(RectangleF bounds)
		{
			// Move back to zero-pos
			Vector2 diff = bounds.TopLeft - TransformedPosition;
			// Position is shifted by the gap between the new top-left corner and the transformed
			// position, so the object lines up with the resized bounds.
			Position = Position + diff;

			// Scale is the new bounds size divided by the texture size. For example, 96 pixels
			// over a 64-pixel texture gives 1.5.
			float unitScaleW = bounds.Width / _spriteAnim.Tex2D.Width;
			float unitScaleH = bounds.Height / _spriteAnim.Tex2D.Height;
			Scale = new Vector2(unitScaleW, unitScaleH);

			// The base is called only after Position and Scale have been updated.
			base.Editor_ResizeBounds(bounds);
		}

		public override void Draw()
		{
			base.Draw();

			// This offset grows without limit. The default LinearWrap sampler repeats the texture
			// when the source rectangle goes past its edges.
			Vector2 movement = ScrollSpeed * _elapsedTime;

			RectangleF uvRect = new RectangleF(_spriteAnim.Frames[0].TexFrame) + movement;
			// Dividing by TileScale sets the source size. A 64-wide frame with TileScale.X = 0.5
			// samples 128 texels, so the texture shows twice across the destination; TileScale.X =
			// 2 samples 32 texels, so the texture appears twice as large.
			uvRect.Width = uvRect.Width * (1.0f / TileScale.X);
			uvRect.Height = uvRect.Height * (1.0f / TileScale.Y);

			RectangleF frame = new RectangleF(_spriteAnim.Frames[0].TexFrame);
			frame.Offset(TransformedPosition);

			// The destination uses the cached transformed position and the texture size times
			// Scale, so it matches EditorBounds.
			frame = new RectangleF(_transformedPosition.X, _transformedPosition.Y, _spriteAnim.Tex2D.Width * Scale.X, _spriteAnim.Tex2D.Height * Scale.Y);

			var job = PaintJob<PaintJobSpriteDestination>.FromPool();
			job.BlendMode = Blending;
			job.Color = Tint.ToColor();
			job.DepthStencilMode = DepthStencilMode;
			job.Destination = frame.ToRectangle();
			job.Flipping = SpriteEffects.None;
			job.Origin = Vector2.Zero;
			job.Pass = Pass;
			// Placement comes from Destination, and Z carries only the depth.
			job.Position = new Vector3(0.0f, 0.0f, Depth);
			job.Rotation = 0.0f;
			job.SamplerMode = SamplerMode;
			job.Shader = Painter.PositionColorTexCoordShader;
			job.ShaderTechnique = PositionColorTexCoordEffect.EncodeTechnique(true);
			job.TexFrame = uvRect.ToRectangle();
			job.Texture = _spriteAnim.Tex2D;
			job.TransformMode = PaintJobTransformMode.TransformToScreen;
			Painter.AddJob(job);
		}

		/// <summary>
		/// Draws diagnostics
		/// </summary>
		public override void Editor_Draw()
		{
			base.Editor_Draw();
			Painter.DrawRectangleOutline(PaintJobTransformMode.TransformToScreen, EditorBounds, Depth, DefaultBoundsOutlineColor, PaintBlendMode.AdditiveAlpha, PaintPass.Editor);
			Vector2 offset = EditorBounds.TopLeft;
			offset.X = offset.X + 4.0f;
			offset.Y = offset.Y + 4.0f;
			Painter.DrawDebugString(PaintJobTransformMode.TransformToScreen, "TexCoord", offset, Depth, new Color(0.0f, 0.0f, 0.0f, 0.5f), Color.White, new Vector2(8.0f, 8.0f), PaintPass.Editor);
		}

		public override void Copy(GameObject dest)
		{
			base.Copy(dest);
			TexCoordObject tar = (TexCoordObject)dest;
			if (tar != null)
			{
				tar.Tint = Tint;
				// Assigning through the property makes the target resolve its own animation when
				// it has a World.
				tar.FrameName = FrameName;
				tar.ScrollSpeed = ScrollSpeed;
				tar.TileScale = TileScale;
				tar.Blending = Blending;
				tar.SamplerMode = SamplerMode;
				tar.Scale = Scale;
				tar.DepthStencilMode = DepthStencilMode;
			}
		}
	}
}
