using System;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.Graphics;
using Xunit;

namespace Game.Tests {
	/// <summary>Drawing and game states: the Painter's passes, text layout, and state switches with fades.</summary>
	[Collection("Game")]
	public sealed class GraphicsTests {
		// the game's screen, as Game1 sets it up from the Painter's size
		static int W => Painter.ScreenWidth;
		static int H => Painter.ScreenHeight;

		/// <summary>Draws one frame and returns the back buffer.</summary>
		Color[] Frame(Action draw) {
			// Jobs are only queued between Begin and End; End draws them into the back buffer.
			Painter.Begin();
			draw();
			Painter.End(new GameTime());
			// One Color per pixel, row by row, as At reads them.
			var pixels = new Color[W * H];
			TestGame.Game.GraphicsDevice.GetBackBufferData(pixels);
			return pixels;
		}

		/// <summary>
		/// Row-major index: (50, 50) is pixels[50 * W + 50].
		/// </summary>
		static Color At(Color[] pixels, int x, int y) => pixels[y * W + x];

		[Fact]
		public async Task PassesDrawInOrderEachThroughItsViewMatrix() {
			await TestGame.Enter();
			Color[] pixels = Frame(() => {
				// queued first but in a later pass: drawn over the earlier pass
				Painter.DrawRectangle(PaintJobTransformMode.World, new RectangleF(0, 0, 100, 100), 0, Color.Red, PaintBlendMode.Alpha, PaintPass.WorldInFrontFrame);
				Painter.DrawRectangle(PaintJobTransformMode.World, new RectangleF(0, 0, 100, 100), 0, Color.Blue, PaintBlendMode.Alpha, PaintPass.World);
				// same pass: the smaller depth is in front, whatever the order of the calls
				Painter.DrawRectangle(PaintJobTransformMode.None, new RectangleF(200, 0, 50, 50), 0.1f, Color.Lime, PaintBlendMode.Alpha, PaintPass.None);
				Painter.DrawRectangle(PaintJobTransformMode.None, new RectangleF(200, 0, 50, 50), 0.5f, Color.Blue, PaintBlendMode.Alpha, PaintPass.None);
				// a camera matrix moves the world passes, not the screen-space mode None
				Painter.SetViewMatrix(PaintPass.World, Matrix.CreateTranslation(400, 240, 0));
			});
			// Red stays at (50, 50): the translation was set for World only, and WorldInFrontFrame
			// is not moved by it.
			Assert.Equal(Color.Red, At(pixels, 50, 50));
			// Blue spans 0 to 100; moved by (400, 240) it covers 400 to 500 by 240 to 340, which
			// contains (450, 290).
			Assert.Equal(Color.Blue, At(pixels, 450, 290));
			// Lime at depth 0.1 is in front of blue at depth 0.5.
			Assert.Equal(Color.Lime, At(pixels, 225, 25));
		}

		[Fact]
		public async Task TextStaysInItsRectangleAlignedAndSqueezed() {
			await TestGame.Enter();
			var font = new SpriteFont2(TestGame.Game.GraphicsDevice, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "Fonts", "font.ttf")));
			var target = new Rectangle(300, 200, 240, 60);
			// as the HUD and the award notification ask: one line squeezed into a small box, aligned right and bottom
			Color[] pixels = Frame(() => {
				var context = new SpriteFont2.Context {
					Text = "A line far too long for this box",
					HAlign = HorizontalAlignment.Right,
					VAlign = VerticalAlignment.Bottom,
					Squeezing = Squeezing.Both,
					Pass = PaintPass.None,
					TargetRectangle = new RectangleF(target.X, target.Y, target.Width, target.Height)
				};
				font.DrawString(ref context);
			});
			Rectangle lit = Rectangle.Empty;
			for (int y = 0; y < H; y++) {
				for (int x = 0; x < W; x++) {
					// The bounding box of all pixels with red above 128, taken to be the drawn
					// text.
					if (At(pixels, x, y).R > 128) lit = lit.IsEmpty ? new Rectangle(x, y, 1, 1) : Rectangle.Union(lit, new Rectangle(x, y, 1, 1));
				}
			}
			Assert.False(lit.IsEmpty);
			Assert.True(target.Contains(lit), $"text {lit} outside {target}");
			// Right aligned: the text ends at most 4 pixels left of the box's right edge at 540.
			Assert.InRange(target.Right - lit.Right, 0, 4);
			// Wider than 120, half the box's 240.
			Assert.True(lit.Width > target.Width / 2, "squeezed to fit, not shrunk away");
		}

		[Fact]
		public void AnimationsThatEndCompleteAndLoopsDoNot() {
			// objects wait for Animator.Completed after Stop (Powerup), Reverse (Checkpoint), Rewind (SplitPlant), None (FallingDeath)
			var animation = new SpriteAnimation();
			// Three frames of 100 ms each, with one 100 ms tick per update.
			for (int i = 0; i < 3; i++) animation.Frames.Add(new SpriteFrame { TexFrame = new Rectangle(i * 10, 0, 10, 10), Duration = 100 });
			var tick = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(100));
			foreach (SpriteAnimationLoop loop in Enum.GetValues<SpriteAnimationLoop>()) {
				var animator = new SpriteAnimatationController();
				animator.Play(animation, loop);
				int ticks = 0;
				// At most 10 ticks, stopping as soon as the animation completes.
				for (; ticks < 10 && !animator.Completed; ticks++) animator.Update(tick);
				// The looping modes never complete within the 10 ticks.
				bool loops = loop == SpriteAnimationLoop.Repeat || loop == SpriteAnimationLoop.Circular || loop == SpriteAnimationLoop.Endless;
				Assert.True(loops != animator.Completed, loop.ToString());
				// Ticks until completion: three frames at one tick each give 3, Idle completes at
				// once, and Rewind takes 5.
				int last = loop == SpriteAnimationLoop.Idle ? 0 : loop == SpriteAnimationLoop.Rewind ? 5 : 3;
				if (!loops) Assert.Equal(last, ticks);
			}
		}

		[Fact]
		public async Task SwitchWithTransitionFadesOutRunsTheChangeAndEndsInTheTarget() {
			await TestGame.Enter();
			GraphicsDevice device = TestGame.Game.GraphicsDevice;
			var states = new GameStateHandler();
			int loaderUpdates = 0, changes = 0;
			object activated = null;
			// registered and switched as Game1 and the Loader do
			states.Register("loader", data => activated = data, null, gt => loaderUpdates++, () =>
				Painter.DrawRectangle(PaintJobTransformMode.World, new RectangleF(0, 0, W, H), 0, Color.White, PaintBlendMode.Opaque, PaintPass.Background0));
			states.Register("menu", data => activated = data, null, null, null);
			var loaderData = new object();
			states.Switch("loader", loaderData);
			var step = new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(1 / 60.0));
			states.Update(step);
			Assert.Equal("loader", (string)states.Current);
			Assert.Same(loaderData, activated);

			var menuData = new object();
			Color mid = Color.Transparent;
			// frame == 0 forces the first pass, because no transition runs before the first
			// switch.
			for (int frame = 0; states.IsTransitioning || frame == 0; frame++) {
				// Loader.Update asks for the switch every frame until it happens
				if ((string)states.Current == "loader") {
					// Asked again on every frame while still in the loader, yet the change must
					// run only once.
					states.Switch("menu", menuData, data => changes++, GameStateTransitionPreset.CreateSlowFadeIn(device), GameStateTransitionPreset.CreateSlowFadeOut(device));
				}
				states.Update(step);
				// At 60 frames a second, SlowSeconds * 30 frames is half of SlowSeconds.
				if (frame == (int)(GameStateTransitionPreset.SlowSeconds * 30)) mid = At(Frame(states.Draw), 400, 240);
				// A limit of 10 seconds at 1/60 s per frame, so a fade that never ends fails
				// instead of hanging.
				Assert.True(frame < 600);
			}
			Assert.Equal(1, changes);
			Assert.Equal("menu", (string)states.Current);
			Assert.Same(menuData, activated);
			// Only the first Update reached the loader; during the fade it is not updated again.
			Assert.Equal(1, loaderUpdates);
			// Halfway through the fade the white of 255 is dimmed to roughly half.
			Assert.InRange(mid.R, 100, 160);
		}
	}
}
