// Stand-in for the Protein engine's Painter: queues paint jobs per PaintPass during a frame and flushes them at End in
// pass order (each pass with its view matrix, its jobs back to front by depth) through MonoGame's SpriteBatch.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein.Effects;
using Protein.Graphics;

namespace Protein {
	/// <summary>Fog values of the painter (blended by camera modifiers).</summary>
	public class FogSettings {
		public float Enabled { get; set; }
		public Color Color { get; set; } = Color.White;
		public float Near { get; set; }
		public float Far { get; set; } = 1;
	}

	/// <summary>Depth-of-field values of the painter (blended by camera modifiers).</summary>
	public class DoFSettings {
		public bool Enabled { get; set; }
		public float NearBlurIntensity { get; set; }
		public float NearDepthOffset { get; set; }
		public float FarBlurIntensity { get; set; }
		public float FarDepthOffset { get; set; }
	}

	/// <summary>The engine's renderer.</summary>
	public static class Painter {
		const int Count = (int)PaintPass.PassCount;
		static readonly List<PaintJob>[] _jobs = new List<PaintJob>[Count];
		static readonly Matrix[] _views = new Matrix[Count];
		static SpriteBatch _batch;
		static ContentManager _content;
		static SpriteFont2 _debugFont;
		static long _sequence;

		static Painter() {
			for (int i = 0; i < Count; i++) {
				_jobs[i] = new List<PaintJob>();
				_views[i] = Matrix.Identity;
			}
		}

		internal static GraphicsDevice Device { get; private set; }
		/// <summary>A white pixel for flat rectangles, lines and points.</summary>
		internal static Texture2D Pixel { get; private set; }

		public static int ScreenWidth { get; set; } = 1280;
		public static int ScreenHeight { get; set; } = 720;
		public static Vector2 ScreenSizeF => new Vector2(ScreenWidth, ScreenHeight);
		/// <summary>Percentage of the screen the picture fills, centred (the title-safe setting).</summary>
		public static int SafeAreaValue { get; set; } = DefaultSafeAreaValue;
		public static int DefaultSafeAreaValue => 100;
		/// <summary>1 = normal; below darkens, above brightens the whole picture.</summary>
		public static float Brightness { get; set; } = 1;
		public static Vector3 AmbientLightColor { get; set; } = Vector3.One;
		public static FogSettings Fog { get; } = new FogSettings();
		public static DoFSettings DoF { get; } = new DoFSettings();
		public static Effect PositionColorTexCoordShader { get; private set; }

		public static void Initialize(GraphicsDevice device, ContentManager content) {
			Device = device;
			_content = content;
			_debugFont = null;
			_batch = new SpriteBatch(device);
			Pixel = new Texture2D(device, 1, 1);
			Pixel.SetData(new[] { Color.White });
			var effect = new BasicEffect(device) { VertexColorEnabled = true, TextureEnabled = true };
			PositionColorTexCoordShader = effect;
			EffectResources.Instance.Add("shader@positioncolortexcoord", effect);
			EffectResources.Instance.Add("shader@occlusionquery", new BasicEffect(device));
		}

		/// <summary>Starts a frame: every pass's view matrix is the identity until a state sets it.</summary>
		public static void Begin() {
			for (int i = 0; i < Count; i++) _views[i] = Matrix.Identity;
		}

		/// <summary>Draws the queued jobs pass by pass and empties the queues.</summary>
		public static void End(GameTime gameTime) {
			if (Device != null) Flush();
			for (int i = 0; i < Count; i++) {
				foreach (PaintJob job in _jobs[i]) job.Release();
				_jobs[i].Clear();
			}
		}

		static void Flush() {
			Device.Clear(Color.Black);
			float s = MathHelper.Clamp(SafeAreaValue, 50, 100) / 100f;
			Vector3 center = new Vector3(ScreenWidth * 0.5f, ScreenHeight * 0.5f, 0);
			Matrix safeArea = Matrix.CreateTranslation(-center) * Matrix.CreateScale(s, s, 1) * Matrix.CreateTranslation(center);
			for (int pass = 0; pass < (int)PaintPass.Editor; pass++) {
				List<PaintJob> jobs = _jobs[pass];
				if (jobs.Count == 0) continue;
				jobs.Sort(BackToFront);
				bool open = false;
				BlendState blend = null;
				SamplerState sampler = null;
				Matrix matrix = Matrix.Identity;
				foreach (PaintJob job in jobs) {
					BlendState b = ToBlendState(job.BlendMode);
					SamplerState ss = ToSamplerState(job.SamplerMode);
					Matrix m = (job.TransformMode == PaintJobTransformMode.None ? Matrix.Identity : _views[pass]) * safeArea;
					if (!open || b != blend || ss != sampler || m != matrix) {
						if (open) _batch.End();
						_batch.Begin(SpriteSortMode.Deferred, b, ss, DepthStencilState.None, RasterizerState.CullNone, null, m);
						open = true;
						blend = b;
						sampler = ss;
						matrix = m;
					}
					job.Render(_batch);
				}
				if (open) _batch.End();
			}
			if (Brightness != 1) {
				float a = MathHelper.Clamp(Math.Abs(1 - Brightness), 0, 1);
				_batch.Begin(SpriteSortMode.Deferred, Brightness < 1 ? BlendState.NonPremultiplied : BlendState.Additive);
				_batch.Draw(Pixel, new Rectangle(0, 0, ScreenWidth, ScreenHeight), Brightness < 1 ? new Color(0, 0, 0, a) : new Color(1, 1, 1, a));
				_batch.End();
			}
		}

		static int BackToFront(PaintJob a, PaintJob b) {
			int c = b.Position.Z.CompareTo(a.Position.Z);
			return c != 0 ? c : a.Sequence.CompareTo(b.Sequence);
		}

		static BlendState ToBlendState(PaintBlendMode mode) {
			switch (mode) {
				case PaintBlendMode.Opaque: return BlendState.Opaque;
				case PaintBlendMode.Additive:
				case PaintBlendMode.AdditiveAlpha: return BlendState.Additive;
				default: return BlendState.NonPremultiplied;
			}
		}

		static SamplerState ToSamplerState(PaintSamplerStateMode mode) {
			switch (mode) {
				case PaintSamplerStateMode.LinearWrap: return SamplerState.LinearWrap;
				case PaintSamplerStateMode.PointClamp: return SamplerState.PointClamp;
				case PaintSamplerStateMode.PointWrap: return SamplerState.PointWrap;
				case PaintSamplerStateMode.AnisotropicClamp: return SamplerState.AnisotropicClamp;
				default: return SamplerState.LinearClamp;
			}
		}

		/// <summary>Sets the view matrix (world to back-buffer pixels) of a pass for this frame.</summary>
		public static void SetViewMatrix(PaintPass pass, Matrix m) {
			_views[(int)pass] = m;
		}

		/// <summary>Queues a job into its pass.</summary>
		public static void AddJob(PaintJob job) {
			job.Sequence = _sequence++;
			_jobs[(int)job.Pass].Add(job);
		}

		/// <summary>Queues a frame of a texture (or, with no texture, a flat rectangle of the frame's size in color).</summary>
		public static void DrawSprite(PaintJobTransformMode mode, Texture2D texture, Rectangle source, Vector2 position, float depth, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, PaintBlendMode blend, PaintDepthStencilMode depthStencil, PaintSamplerStateMode sampler, PaintPass pass) {
			PaintJobSprite job = PaintJobSprite.FromPool();
			job.TransformMode = mode;
			job.Texture = texture;
			job.TexFrame = source;
			job.Position = new Vector3(position, depth);
			job.Color = color;
			job.Rotation = rotation;
			job.Origin = origin;
			job.Scale = scale;
			job.Effects = effects;
			job.BlendMode = blend;
			job.DepthStencilMode = depthStencil;
			job.SamplerMode = sampler;
			job.Pass = pass;
			AddJob(job);
		}

		public static void DrawSprite(PaintJobTransformMode mode, Texture2D texture, Rectangle source, Vector2 position, float depth, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteFlipping flipping, PaintBlendMode blend, PaintDepthStencilMode depthStencil, PaintSamplerStateMode sampler, PaintPass pass) {
			DrawSprite(mode, texture, source, position, depth, color, rotation, origin, scale, flipping == SpriteFlipping.Horizontal ? SpriteEffects.FlipHorizontally : SpriteEffects.None, blend, depthStencil, sampler, pass);
		}

		static void DrawFlat(PaintJobTransformMode mode, Vector2 position, Vector2 size, float rotation, Vector2 origin, float depth, Color color, PaintBlendMode blend, PaintPass pass) {
			DrawSprite(mode, null, new Rectangle(0, 0, 1, 1), position, depth, color, rotation, origin, size, SpriteEffects.None, blend, PaintDepthStencilMode.Default, PaintSamplerStateMode.LinearClamp, pass);
		}

		public static void DrawLine(PaintJobTransformMode transformMode, Vector2 p0, Vector2 p1, float depth, Color color, PaintPass pass, float size = 1) {
			Vector2 d = p1 - p0;
			DrawFlat(transformMode, p0, new Vector2(d.Length(), size), (float)Math.Atan2(d.Y, d.X), new Vector2(0, 0.5f), depth, color, PaintBlendMode.Alpha, pass);
		}

		public static void DrawPoint(PaintJobTransformMode mode, Vector2 p, float size, float depth, Color color, PaintPass pass) {
			DrawFlat(mode, p, new Vector2(size), 0, new Vector2(0.5f), depth, color, PaintBlendMode.Alpha, pass);
		}

		public static void DrawRectangle(PaintJobTransformMode mode, RectangleF r, float depth, Color color, PaintBlendMode blend, PaintPass pass) {
			DrawFlat(mode, new Vector2(r.X, r.Y), new Vector2(r.Width, r.Height), 0, Vector2.Zero, depth, color, blend, pass);
		}

		public static void DrawRectangleOutline(PaintJobTransformMode mode, RectangleF r, float depth, Color color, PaintPass pass) {
			DrawRectangleOutline(mode, r, depth, color, PaintBlendMode.Alpha, pass);
		}

		public static void DrawRectangleOutline(PaintJobTransformMode mode, RectangleF r, float depth, Color color, PaintBlendMode blend, PaintPass pass) {
			DrawFlat(mode, new Vector2(r.X, r.Y), new Vector2(r.Width, 1), 0, Vector2.Zero, depth, color, blend, pass);
			DrawFlat(mode, new Vector2(r.X, r.Y + r.Height - 1), new Vector2(r.Width, 1), 0, Vector2.Zero, depth, color, blend, pass);
			DrawFlat(mode, new Vector2(r.X, r.Y), new Vector2(1, r.Height), 0, Vector2.Zero, depth, color, blend, pass);
			DrawFlat(mode, new Vector2(r.X + r.Width - 1, r.Y), new Vector2(1, r.Height), 0, Vector2.Zero, depth, color, blend, pass);
		}

		/// <summary>Text (lines split at \n) at half the font's size on a background box, padding around it.</summary>
		public static void DrawDebugString(PaintJobTransformMode mode, string text, Vector2 position, float depth, Color background, Color foreground, Vector2 padding, PaintPass pass) {
			if (_debugFont == null && _content != null) {
				_debugFont = _content.Load<SpriteFont2>(GameContentManager.CombineFontPath("font"));
			}
			if (_debugFont == null || string.IsNullOrEmpty(text)) return;
			Vector2 scale = new Vector2(0.5f);
			Vector2 size = _debugFont.Measure(text) * scale;
			DrawRectangle(mode, new RectangleF(position.X, position.Y, size.X + padding.X * 2, size.Y + padding.Y * 2), depth, background, PaintBlendMode.Alpha, pass);
			var context = new SpriteFont2.Context {
				Text = text,
				Color = foreground,
				Depth = depth,
				Pass = pass,
				Scale = scale,
				TransformMode = mode,
				TargetRectangle = new RectangleF(position.X + padding.X, position.Y + padding.Y, size.X, size.Y)
			};
			_debugFont.DrawString(ref context);
		}

		/// <summary>A bright colour of its own for a name (the placeholder art's colour).</summary>
		internal static Color NameColor(string name) {
			uint h = 2166136261;
			foreach (char c in name ?? "") h = (h ^ c) * 16777619;
			float hue = (h % 360) / 60f;
			float x = 1 - Math.Abs(hue % 2 - 1);
			Vector3 rgb = hue < 1 ? new Vector3(1, x, 0) : hue < 2 ? new Vector3(x, 1, 0) : hue < 3 ? new Vector3(0, 1, x)
				: hue < 4 ? new Vector3(0, x, 1) : hue < 5 ? new Vector3(x, 0, 1) : new Vector3(1, 0, x);
			return new Color(rgb * 0.6f + new Vector3(0.25f));
		}
	}
}
