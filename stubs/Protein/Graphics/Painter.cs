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
public static partial class Painter {
	public static int ScreenWidth { get; set; }
	public static int ScreenHeight { get; set; }
	public static Vector2 ScreenSizeF { get; set; }
	public static int SafeAreaValue { get; set; }
	public static int DefaultSafeAreaValue { get; set; }
	public static float Brightness { get; set; }
	public static Vector3 AmbientLightColor { get; set; }
	public static FogSettings Fog { get; set; }
	public static DoFSettings DoF { get; set; }
	public static Effect PositionColorTexCoordShader { get; set; }
	public static void Initialize(GraphicsDevice device, ContentManager content) { throw new NotImplementedException(); }
	public static void Begin() { throw new NotImplementedException(); }
	public static void End(GameTime gameTime) { throw new NotImplementedException(); }
	public static void SetViewMatrix(PaintPass pass, Matrix m) { throw new NotImplementedException(); }
	public static void AddJob(PaintJob job) { throw new NotImplementedException(); }
	public static void DrawSprite(PaintJobTransformMode mode, Texture2D texture, Rectangle source, Vector2 position, float depth, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteEffects effects, PaintBlendMode blend, PaintDepthStencilMode depthStencil, PaintSamplerStateMode sampler, PaintPass pass) { throw new NotImplementedException(); }
	public static void DrawSprite(PaintJobTransformMode mode, Texture2D texture, Rectangle source, Vector2 position, float depth, Color color, float rotation, Vector2 origin, Vector2 scale, SpriteFlipping flipping, PaintBlendMode blend, PaintDepthStencilMode depthStencil, PaintSamplerStateMode sampler, PaintPass pass) { throw new NotImplementedException(); }
	public static void DrawLine(PaintJobTransformMode transformMode, Vector2 p0, Vector2 p1, float depth, Color color, PaintPass pass, float size = 1) { throw new NotImplementedException(); }
	public static void DrawPoint(PaintJobTransformMode mode, Vector2 p, float size, float depth, Color color, PaintPass pass) { throw new NotImplementedException(); }
	public static void DrawRectangle(PaintJobTransformMode mode, RectangleF r, float depth, Color color, PaintBlendMode blend, PaintPass pass) { throw new NotImplementedException(); }
	public static void DrawRectangleOutline(PaintJobTransformMode mode, RectangleF r, float depth, Color color, PaintPass pass) { throw new NotImplementedException(); }
	public static void DrawRectangleOutline(PaintJobTransformMode mode, RectangleF r, float depth, Color color, PaintBlendMode blend, PaintPass pass) { throw new NotImplementedException(); }
	public static void DrawDebugString(PaintJobTransformMode mode, string text, Vector2 position, float depth, Color background, Color foreground, Vector2 padding, PaintPass pass) { throw new NotImplementedException(); }
}
}
