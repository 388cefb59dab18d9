// Stand-in for the Protein engine's paint jobs: one queued draw of the Painter (pooled), rendered with MonoGame's SpriteBatch.
using System;
using System.Collections.Generic;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Protein.Graphics {
	/// <summary>A queued draw: what to draw (texture and frame), where (Position, its Z being the depth), how and in which pass.</summary>
	public abstract class PaintJob {
		internal long Sequence;

		public PaintBlendMode BlendMode { get; set; }
		public Color Color { get; set; } = Color.White;
		public PaintDepthStencilMode DepthStencilMode { get; set; }
		/// <summary>Origin in frame pixels.</summary>
		public Vector2 Origin { get; set; }
		public PaintPass Pass { get; set; }
		public Vector3 Position { get; set; }
		public PaintSamplerStateMode SamplerMode { get; set; }
		/// <summary>The shader the job asks for; SpriteBatch's own position/colour/texture effect draws it.</summary>
		public Effect Shader { get; set; }
		public int ShaderTechnique { get; set; }
		public Rectangle TexFrame { get; set; }
		/// <summary>The texture; null draws the frame as a flat rectangle in Color.</summary>
		public Texture2D Texture { get; set; }
		public PaintJobTransformMode TransformMode { get; set; }

		internal abstract void Render(SpriteBatch batch);
		internal abstract void Release();

		/// <summary>Draws TexFrame of Texture, or a flat rectangle of its size when there is no texture.</summary>
		internal void DrawFrame(SpriteBatch batch, Vector2 position, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects) {
			if (Texture != null) {
				batch.Draw(Texture, position, TexFrame, Color, rotation, origin, scale, effects, 0);
			} else if (TexFrame.Width > 0 && TexFrame.Height > 0) {
				Vector2 size = new Vector2(TexFrame.Width, TexFrame.Height);
				batch.Draw(Painter.Pixel, position, null, Color, rotation, origin / size, scale * size, effects, 0);
			}
		}
	}

	/// <summary>A pooled paint job type: FromPool hands out a job that returns to the pool once the Painter drew it.</summary>
	public abstract class PaintJob<T> : PaintJob where T : PaintJob, new() {
		static readonly Stack<T> _pool = new Stack<T>();

		public static T FromPool() {
			return _pool.Count > 0 ? _pool.Pop() : new T();
		}

		internal override void Release() {
			Texture = null;
			Shader = null;
			Reset();
			_pool.Push(this as T);
		}

		internal virtual void Reset() { }
	}

	/// <summary>A frame drawn into a destination rectangle (the frame may be larger than the texture: the sampler wraps).</summary>
	public class PaintJobSpriteDestination : PaintJob<PaintJobSpriteDestination> {
		public Rectangle Destination { get; set; }
		public SpriteEffects Flipping { get; set; }
		public float Rotation { get; set; }

		internal override void Render(SpriteBatch batch) {
			batch.Draw(Texture ?? Painter.Pixel, Destination, Texture != null ? TexFrame : null, Color, Rotation, Origin, Flipping, 0);
		}
	}

	/// <summary>A frame stretched along a polyline: one rotated copy per segment, its height the frame's, each starting at
	/// its point (the pivot places the frame across the line only, not along the stretch).</summary>
	public class PaintJobStrechSpriteList : PaintJob<PaintJobStrechSpriteList> {
		public List<Vector2> Points { get; set; }

		internal override void Render(SpriteBatch batch) {
			if (Points == null || TexFrame.Width <= 0) return;
			for (int i = 1; i < Points.Count; i++) {
				Vector2 d = Points[i] - Points[i - 1];
				DrawFrame(batch, Points[i - 1], (float)Math.Atan2(d.Y, d.X), new Vector2(0, Origin.Y), new Vector2(d.Length() / TexFrame.Width, 1), SpriteEffects.None);
			}
		}

		internal override void Reset() {
			Points = null;
		}
	}

	/// <summary>A frame at a position with origin, scale, rotation and mirroring (sprites, rectangles, lines, points).</summary>
	internal sealed class PaintJobSprite : PaintJob<PaintJobSprite> {
		public Vector2 Scale;
		public float Rotation;
		public SpriteEffects Effects;

		internal override void Render(SpriteBatch batch) {
			DrawFrame(batch, new Vector2(Position.X, Position.Y), Rotation, Origin, Scale, Effects);
		}
	}

	/// <summary>One line of text of a SpriteFont2.</summary>
	internal sealed class PaintJobText : PaintJob<PaintJobText> {
		public DynamicSpriteFont Font;
		public string Text;
		public Vector2 Scale;

		internal override void Render(SpriteBatch batch) {
			Font.DrawText(batch, Text, new Vector2(Position.X, Position.Y), Color, 0f, Vector2.Zero, Scale);
		}

		internal override void Reset() {
			Font = null;
			Text = null;
		}
	}
}
