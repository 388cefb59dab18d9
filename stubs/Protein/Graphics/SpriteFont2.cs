// Stand-in for the Protein engine's SpriteFont2: a TTF font rendered by FontStashSharp.MonoGame, laid out in a target
// rectangle (alignment, word wrap, squeezing to fit, drop shadow, line background) and queued as Painter jobs.
using System;
using System.Collections.Generic;
using System.Text;
using FontStashSharp;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace Protein.Graphics {
	/// <summary>A TrueType font drawn through the Painter.</summary>
	public partial class SpriteFont2 {
		/// <summary>Pixel height the font is rasterized at; Context.Scale scales from it.</summary>
		public const int Size = 32;

		readonly FontSystem _system;
		readonly DynamicSpriteFont _font;

		/// <summary>Loads the font from the bytes of a .ttf file.</summary>
		public SpriteFont2(GraphicsDevice device, byte[] ttfData) {
			_system = new FontSystem(new FontSystemSettings { PremultiplyAlpha = false });
			_system.AddFont(ttfData);
			_font = _system.GetFont(Size);
		}

		/// <summary>Size of the text at scale 1 (lines split at \n).</summary>
		public Vector2 Measure(string text) {
			string[] lines = text.Split('\n');
			float w = 0;
			foreach (string line in lines) w = Math.Max(w, _font.MeasureString(line).X);
			return new Vector2(w, lines.Length * _font.LineHeight);
		}

		/// <summary>Queues the context's text (Text, or else StringBuilder) into the context's pass.</summary>
		public void DrawString(ref Context c) {
			string text = (c.Text ?? c.StringBuilder?.ToString())?.Replace("\r", "");
			if (string.IsNullOrEmpty(text)) return;
			List<Vector2> positions = new List<Vector2>();
			List<string> lines = Layout(c, text, positions, out Vector2 scale);
			float lineHeight = _font.LineHeight * scale.Y;
			float alpha = c.Color.A / 255f;
			for (int i = 0; i < lines.Count; i++) {
				Vector2 p = positions[i];
				if (c.LineColorEnable) {
					float w = _font.MeasureString(lines[i]).X * scale.X;
					Painter.DrawRectangle(c.TransformMode, new RectangleF(p.X - 4, p.Y, w + 8, lineHeight), c.Depth, new Color(0, 0, 0, 0.5f * alpha), c.Blending, c.Pass);
				}
				if (c.DropShadowEnable) Queue(c, lines[i], p + scale * 2, scale, new Color(0, 0, 0, alpha));
				Queue(c, lines[i], p, scale, c.Color);
			}
		}

		void Queue(in Context c, string line, Vector2 position, Vector2 scale, Color color) {
			PaintJobText job = PaintJobText.FromPool();
			job.Font = _font;
			job.Text = line;
			job.Scale = scale;
			job.Color = color;
			job.Position = new Vector3(position, c.Depth);
			job.BlendMode = c.Blending;
			job.DepthStencilMode = c.DepthStencilMode;
			job.SamplerMode = c.SamplerMode;
			job.TransformMode = c.TransformMode;
			job.Pass = c.Pass;
			Painter.AddJob(job);
		}

		/// <summary>Breaks the text into lines (at \n, and at spaces to fit the target width with WordWrap), shrinks the
		/// scale by the squeezing rule and places each line by the alignments; returns the lines and their top-left corners.</summary>
		internal List<string> Layout(in Context c, string text, List<Vector2> positions, out Vector2 scale) {
			RectangleF r = c.TargetRectangle;
			scale = c.Scale;
			List<string> lines = new List<string>();
			foreach (string paragraph in text.Split('\n')) {
				if (!c.WordWrap || r.Width <= 0) {
					lines.Add(paragraph);
					continue;
				}
				float maxWidth = r.Width / scale.X;
				string line = null;
				foreach (string word in paragraph.Split(' ')) {
					string longer = line == null ? word : line + " " + word;
					if (line != null && _font.MeasureString(longer).X > maxWidth) {
						lines.Add(line);
						line = word;
					} else {
						line = longer;
					}
				}
				lines.Add(line ?? "");
			}

			float blockWidth = 0;
			foreach (string line in lines) blockWidth = Math.Max(blockWidth, _font.MeasureString(line).X);
			float blockHeight = lines.Count * _font.LineHeight;
			float fit = 1;
			if (c.Squeezing != Squeezing.None && r.Height > 0) fit = Math.Min(fit, r.Height / (blockHeight * scale.Y));
			if (c.Squeezing != Squeezing.None && c.Squeezing != Squeezing.Vertical && r.Width > 0) fit = Math.Min(fit, r.Width / (blockWidth * scale.X));
			scale *= fit;

			float height = blockHeight * scale.Y;
			float y = c.VAlign == VerticalAlignment.Bottom ? r.Y + r.Height - height
				: c.VAlign == VerticalAlignment.Center ? r.Y + (r.Height - height) * 0.5f : r.Y;
			foreach (string line in lines) {
				float w = _font.MeasureString(line).X * scale.X;
				float x = c.HAlign == HorizontalAlignment.Right ? r.X + r.Width - w
					: c.HAlign == HorizontalAlignment.Justify ? r.X + (r.Width - w) * 0.5f : r.X;
				positions.Add(new Vector2(x, y));
				y += _font.LineHeight * scale.Y;
			}
			return lines;
		}

		/// <summary>What and how to draw: text, target rectangle, alignment, scale, colour, pass...</summary>
		public struct Context {
			public Context() { }

			public PaintBlendMode Blending;
			public Color Color = Color.White;
			public float Depth;
			public PaintDepthStencilMode DepthStencilMode;
			public bool DropShadowEnable;
			public HorizontalAlignment HAlign;
			public VerticalAlignment VAlign;
			/// <summary>Fills a dark box behind each line.</summary>
			public bool LineColorEnable;
			public PaintPass Pass;
			public PaintSamplerStateMode SamplerMode;
			public Vector2 Scale = Vector2.One;
			public Squeezing Squeezing;
			public StringBuilder StringBuilder;
			/// <summary>Where the text goes; a zero width or height places it at the corner without fitting.</summary>
			public RectangleF TargetRectangle;
			public string Text;
			public PaintJobTransformMode TransformMode;
			public bool WordWrap;
		}
	}
}
