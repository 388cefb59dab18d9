/*
 * Drives level play through keys under xUnit. Each test builds a small level from object XML, or
 * loads a real one, and advances the game frame by frame through a callback. The callback presses
 * or releases keys and copies states, positions, statistics or screen pixels into captured locals,
 * which the test asserts on after the run. The private Play wraps PlayerTests.Play so the shared
 * GameStatistic clock advances every frame and the player's state changes are logged, and Hold
 * turns frame numbers into a press and a release. All tests share one TestGame in the "Game"
 * collection. Tests that change the Painter settings, the font or the -Tumble parameter put them
 * back in finally blocks, and the boss test sets the difficulty back to Normal.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Protein;
using Protein.Graphics;
using Xunit;

namespace Game.Tests
{
	/// <summary>Playing a level: its start, the HUD, and what the player does with the level's objects, driven by keys.</summary>
	[Collection("Game")]
	public sealed class IngameTests
	{
		/// <summary>
		/// Animations added to each test level's sprite sheet through Play, looked up by the
		/// FrameName attributes of the level objects below and by the HUD. TexColor reads the
		/// top-left texel of an animation's texture, so rail and HUD pixels are compared against
		/// this art. The brick's InteractionRectangle starts 4 left of and above its 64 by 64 frame
		/// and is 72 wide and high, so it reaches 4 past each side.
		/// </summary>
		const string Sheet = """
			<SpriteAnimation Name="foe"><Frames><SpriteFrame TexFrame="0 0 32 32" Pivot="16 32"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="crumbs"><Frames><SpriteFrame TexFrame="0 0 32 16" Pivot="16 16"/><SpriteFrame TexFrame="0 0 32 16" Pivot="16 16"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="brick"><Frames><SpriteFrame TexFrame="0 0 64 64" Pivot="0 64" InteractionRectangle="-4 -4 72 72"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="rail"><Frames><SpriteFrame TexFrame="0 0 16 16" Pivot="8 8"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="shot"><Frames><SpriteFrame TexFrame="0 0 16 16" Pivot="8 8"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="shot_bouncy"><Frames><SpriteFrame TexFrame="0 0 16 16" Pivot="8 8"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="time"><Frames><SpriteFrame TexFrame="0 0 200 48"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="lasche"><Frames><SpriteFrame TexFrame="0 0 200 48"/></Frames></SpriteAnimation>
			<SpriteAnimation Name="boss_idle_right"><Frames><SpriteFrame TexFrame="0 0 64 64"/></Frames></SpriteAnimation>
			""";

		/// <summary>Plays a level of these objects (<see cref="PlayerTests.Play"/>) whose clock runs as in IngameGame, and
		/// returns the player's states in the order it went through them.</summary>
		static List<string> Play(string objects, Func<int, Player, GameWorld, bool> frame)
		{
			// Holds only state changes: if the player stays in walk for 40 frames, this yields a
			// single "walk" entry. The tests then compare runs of states with SkipWhile and Take.
			var states = new List<string>();
			PlayerTests.Play(objects, (n, p, w) =>
			{
				// Advanced once per frame, before the callback runs, so anything the callback
				// reads from the statistic already includes this frame's step.
				TestGame.Game.GameStatistic.Update(TestGame.Step);
				if (states.Count == 0 || states[states.Count - 1] != p.StateHandler.Current) states.Add(p.StateHandler.Current);
				return frame(n, p, w);
			}, Sheet);
			return states;
		}

		/// <summary>Presses a key at frame <paramref name="down"/> and lets it go at frame <paramref name="up"/>.</summary>
		static void Hold(int n, Keys key, int down, int up)
		{
			// The key changes only on exactly these frame numbers. Passing -1 as up never matches
			// a frame, so the key stays down past the end of the run unless the test releases it
			// itself. The keys are shared with later tests.
			if (n == down) TestGame.Key(key, true);
			if (n == up) TestGame.Key(key, false);
		}

		[Fact]
		public async Task LevelLoadsThroughTheLoaderWaitsOnTheGetReadyScreenAndStartsOnA()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			var gameStates = TestGame.Field<GameStateHandler>(game, "_stateHandler");
			// A new statistic, so the level's playtime and world info come from this run; the zero
			// playtime asserted on the get-ready screen relies on it.
			game.GameStatistic = new GameStatistic(game, game.GameWorldInfoCollection);
			game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Ingame, FileName = "level1" }, null, null, null);
			// Run advances frames until the condition holds and reports whether it did. The level
			// counts as started only once the loader has switched to ingame, the level is loaded
			// and no state transition is running.
			Assert.True(TestGame.Run(() => game.ActiveStateName == "ingame" && game.Ingame.IsLoaded && !gameStates.IsTransitioning));

			// the level as Ingame.Load leaves it: replaced objects, the hazard pool, the HUD on the camera, the player at the start
			GameWorld world = game.Ingame.World;
			var start = (Checkpoint)world.FindByUID("levelstart");
			var player = (Player)game.Ingame.Player;
			Assert.Same(world.FindByUID("player"), player);
			Assert.Equal(start.PlayerSpawnPosition, player.Position);
			Assert.Same(start, world.CheckpointedHandler.LastCheckpoint);
			Assert.Contains(world.FindByUID("ingamehud"), world.Camera.Childs);
			Assert.Equal(20, world.Objects.OfType<PoolableFallingDeath>().Count());
			// Compares exact types, so objects of classes derived from GenericObject may stay;
			// only plain GenericObject instances must be gone.
			Assert.DoesNotContain(world.Objects, o => o.GetType() == typeof(GenericObject) || o is GenericDeath || o is InvisibleWater);
			Assert.Equal("level1", (string)game.GameStatistic.WorldInfo.UID);

			// get ready: the level's name and a hint, the level and the clock stand still until A
			var ingameStates = TestGame.Field<GameStateHandler>(game.Ingame, "_stateHandler");
			var manager = TestGame.Field<GUIManager>(TestGame.Field<IngameGetReady>(game.Ingame, "_getReady"), "_manager");
			// Thirty frames with no keys, so the get-ready screen has settled before its widgets,
			// the clock and the player's position are read.
			TestGame.Run(() => false, 30);
			Assert.Equal("getready", (string)ingameStates.Current);
			Assert.Equal(LOC.Instance["loc_level1_name"], ((GUITextWidget)manager.GetWidget("main.header")).ComposedText);
			// The hint is one of the keys loc_getready_text0 to loc_getready_text99 that exist,
			// and the test does not fix which one is shown, so it accepts any of them.
			var hints = Enumerable.Range(0, 100).Select(i => "loc_getready_text" + i).Where(k => LOC.Instance.Exists(k)).Select(k => LOC.Instance[k]);
			Assert.Contains(((GUITextWidget)manager.GetWidget("main.text")).ComposedText, hints);
			Assert.Equal(0, game.GameStatistic.GamePlaytime);
			Assert.Equal(start.PlayerSpawnPosition, player.Position);

			// A pushes the hint (on release, as a button is pushed)
			TestGame.Key(Keys.Space, true);
			// Space stands for A. It is held for three frames and then released, and the ingame
			// state is only waited on after the release.
			TestGame.Run(() => false, 3);
			TestGame.Key(Keys.Space, false);
			Assert.True(TestGame.Run(() => ingameStates.Current == "game" && !ingameStates.IsTransitioning));
			TestGame.Key(Keys.Right, true);
			TestGame.Run(() => false, 30);
			TestGame.Key(Keys.Right, false);
			TestGame.Run(() => false, 2);
			// Thirty frames of Right plus two more must both advance the clock and move the player
			// right of the spawn point.
			Assert.True(game.GameStatistic.GamePlaytime > 0);
			Assert.True(player.Position.X > start.PlayerSpawnPosition.X);
		}

		[Fact]
		public async Task PlayerWalksBrakesJumpsTwiceGroundPoundsGlidesAndJumpsOffAWall()
		{
			await TestGame.Enter();
			int phase = 0, at = 0;
			float x = 0, y = 0;
			var glide = new List<float>();
			var steeredGlide = new List<float>();
			// The player first walks right from frame 1. Once past X 884 it lets go, and each
			// later phase waits for the state that the previous action should reach: idle after
			// braking, wallslide after the jump, idle after the wall jump, then idle again more
			// than 30 frames after the jump, double jump and ground pound. Phase 5 holds Space for
			// a long jump into a glide.
			List<string> states = Play("", (n, p, w) =>
			{
				string s = p.StateHandler.Current;
				// Records the per-frame descent while gliding: the change in Y since the previous
				// frame, because x and y are updated only after this line. Frames after at + 45,
				// when Left is also held, go to steeredGlide.
				if (s == "glide") (n > at + 45 ? steeredGlide : glide).Add(p.Position.Y - y);
				x = p.Position.X;
				y = p.Position.Y;
				Hold(n, Keys.Right, 1, -1);
				if (phase == 0 && p.Position.X >= 884)
				{
					// at the wall: let go (brake), then jump beside it, slide down and jump off it
					TestGame.Key(Keys.Right, false);
					phase = 1;
				}
				else if (phase == 1 && s == "idle")
				{
					at = n;
					phase = 2;
				}
				else if (phase == 2 && s == "wallslide")
				{
					at = n;
					phase = 3;
				}
				else if (phase == 3 && s == "idle")
				{
					// jump, jump again in the air, then down: ground pound
					at = n;
					phase = 4;
				}
				else if (phase == 4 && n > at + 30 && s == "idle")
				{
					// a long jump opens the batsuit
					at = n;
					phase = 5;
				}
				// In phases 2 and 3 a tap of Space is pressed at at + 1 and released at at + 4.
				// Phase 3 starts on wallslide, so its tap is the jump off the wall.
				if (phase == 2 || phase == 3) Hold(n, Keys.Space, at + 1, at + 4);
				if (phase == 4)
				{
					Hold(n, Keys.Space, at + 1, at + 4);
					Hold(n, Keys.Space, at + 10, at + 13);
					Hold(n, Keys.Down, at + 25, at + 27);
				}
				if (phase == 5)
				{
					// steering the glide leaves its descent alone
					Hold(n, Keys.Space, at + 1, at + 55);
					Hold(n, Keys.Left, at + 45, at + 55);
				}
				// The run ends only once phase 5 has lasted at least 55 frames and the player is
				// idle again, that is, after the glide has landed.
				return phase < 5 || n < at + 55 || s != "idle";
			});

			Assert.Equal(new[] { "walk", "brake", "idle", "jump", "wallslide", "walljump", "jumpfall" }, states.SkipWhile(s => s != "walk").Take(7));
			foreach (string state in new[] { "doublejump", "groundpound", "glide" })
				Assert.Contains(state, states);
			// Ends left of 850, away from where the walk stopped at 884.
			Assert.True(x < 850);
			// The last descent with and without Left held must agree to 3 decimal places.
			Assert.Equal(glide.Last(), steeredGlide.Last(), 3);

			// moving left fast, a wall on the left is found as far off as one on the right
			phase = at = 0;
			// The wall sits at 300. From frame 2 the player, moved to X 700 on frame 1, walks
			// left. gap is the distance from 16 left of the player's position to 340. Example: at
			// X 465, gap is 465 - 16 - 340 = 109 < 110, so phase 1 starts and Space is tapped for
			// the jump. Once gap drops below 20, phase 2 taps again to jump off the wall.
			states = Play("<GenericObject FrameName=\"wall\" Position=\"300 -200\"/>", (n, p, w) =>
			{
				if (n == 1) p.Position = new Vector2(700, 0);
				Hold(n, Keys.Left, 2, -1);
				float gap = p.Position.X - 16 - 340;
				if (phase < 2 && gap < (phase == 0 ? 110 : 20)) { phase++; at = n; }
				if (phase > 0) Hold(n, Keys.Space, at, at + 3);
				// Keeps running until 20 frames after the last phase change, or for up to 200
				// frames while phase 2 has not been reached, since && binds tighter than ||.
				return n < at + 20 || phase < 2 && n < 200;
			});
			// Hold pressed Left with no release frame, so it is let go here before later runs use
			// the shared keys.
			TestGame.Key(Keys.Left, false);
			Assert.Contains("walljump", states);
		}

		[Fact]
		public async Task PlayerBouncesSwimsGrindsIsThrownAndTumblesOnTheLevelsObjects()
		{
			await TestGame.Enter();
			// walking right, and jumping at frame 20 where a jump is needed, the player reaches the object's state
			Func<bool, Func<int, Player, GameWorld, bool>> walk = jump => (n, p, w) =>
			{
				// Right is held from frame 1 to 100. With jump set, Space is held from frame 20 to
				// 35 to reach the raised water box and the rail at Y -100.
				Hold(n, Keys.Right, 1, 100);
				if (jump) Hold(n, Keys.Space, 20, 35);
				return n < 100;
			};
			Assert.Contains("bounce", Play("""<Trampoline FrameName="item" Position="250 0" Collidable="false"/>""", walk(false)));
			Assert.Contains("swim", Play("""<InvisibleWater Position="300 -300" HitBox="0 0 300 300"/>""", walk(true)));
			Assert.Contains("grind", Play("""
				<GrindTrailObject FrameName="rail"><Trail><PhysicTrail><Keys>
				  <Vector2>300 -100</Vector2><Vector2>600 -100</Vector2><Vector2>800 -50</Vector2>
				</Keys></PhysicTrail></Trail></GrindTrailObject>
				""", walk(true)));

			// an object that moves the player throws it like a catapult (no object of the game offers it: one made here)
			Assert.Contains("catapult", Play("", (n, p, w) =>
			{
				if (n == 1)
				{
					// A 40 by 40 box from X 280 to 320 just above the ground line, made with the
					// map's interaction, which the walking player runs into.
					var thrower = new InteractionObject(new GameObject(), w.Map.Interaction) { Bounds = new RectangleF(280, -40, 40, 40) };
					ExternalMovementInteractionProperty push = null;
					// push is declared before it is assigned so the callback can refer to its own
					// property. On the first call the callback sets the movement to (300, -900)
					// and deactivates the property, so it throws only once.
					push = new ExternalMovementInteractionProperty(thrower, (InteractionObject sender, ref ExternalMovementInteractionProperty.Context c) =>
					{
						c.Movement = new Vector2(300, -900);
						push.Deactivate();
					});
				}
				return walk(false)(n, p, w);
			}));

			// a deep fall ends in a tumble (with the -Tumble threshold; the balancing's is beyond the fall speed limit)
			Commandline.SetParam("-Tumble", true);
			try
			{
				Assert.Contains("tumble", Play("""<Checkpoint UID="sky" FrameName="item" Position="300 -300"/>""", (n, p, w) =>
				{
					if (n == 1)
					{
						// On frame 1 the checkpoint 300 above the ground line is handed to Clear
						// and then Restore on the world's checkpoint handler. A tumble must then
						// follow within 60 frames.
						w.CheckpointedHandler.Clear((Checkpoint)w.FindByUID("sky"));
						w.CheckpointedHandler.Restore(w);
					}
					return n < 60;
				}));
			}
			finally
			{
				Commandline.SetParam("-Tumble", false);
			}
		}

		[Fact]
		public async Task HudShowsTheClockThatAPlaytimeZoneHoldsAndTheBossLivesOnceShown()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			SpriteFont2 font = game.Ingame.Font;
			int safeArea = Painter.SafeAreaValue;
			float brightness = Painter.Brightness;
			// Uses the game's font if it has one, otherwise loads the font file from the test
			// output's Content folder. The original value is restored in finally.
			game.Ingame.Font = font ?? new SpriteFont2(game.GraphicsDevice, File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "Content", "Fonts", "font.ttf")));
			// Fixed values for the layout and colours that the sampled pixels depend on; both are
			// restored in finally.
			Painter.SafeAreaValue = 100;
			Painter.Brightness = 1;
			var frames = new List<Color[]>();
			float held = -1, counted = -1;
			GameWorld level = null;
			try
			{
				// the player stands in a zone that holds the clock, walks out and through the trigger that shows the boss
				Play("""
					<InvisibleSuppressPlaytime Position="50 -100" HitBox="0 0 100 100"/>
					<TriggerObject Position="300 -100" HitBox="0 0 50 101" EnterAction="ShowHUD"><Targets><HashString>ingamehud</HashString></Targets></TriggerObject>
					<StalkerEnemy UID="endboss" FrameName="foe" MoveFrameName="foe" HitFrameName="foe" DieFrameName="foe" Position="700 0" Velocity="0" HitCountNormal="2"/>
					""", (n, p, w) =>
				{
					level = w;
					// Sets the world's gold time on frame 1. The expected clock colour below is
					// taken from the same world info, so it matches what the HUD drew.
					if (n == 1) p.Statistic.WorldInfo.TimeGold = 60000;
					// On frame 10 the player still stands in the suppress zone, which spans X 50
					// to 150, so the clock must not have moved yet. Right is pressed on that frame
					// and let go on frame 60.
					if (n == 10) held = p.Statistic.GamePlaytime;
					Hold(n, Keys.Right, 10, 60);
					if (n == 70)
					{
						counted = p.Statistic.GamePlaytime;
						frames.Add(Draw(w));
					}
					if (n == 175)
					{
						// the bar has slid in: both lives; after a hit as the player deals it, one is left
						frames.Add(Draw(w));
						var boss = (StalkerEnemy)w.FindByUID("endboss");
						var fight = (EnemyFightInteractionProperty)boss.Interaction.GetProperty(InteractionAbility.EnemyFight);
						var context = new EnemyFightInteractionProperty.Context();
						// Calls the boss's fight property once with the player's interaction and a
						// fresh context, as a player's hit would. Frame 177 is drawn two frames
						// later to show the result.
						fight.Execute(p.Interaction, ref context);
					}
					if (n == 177) frames.Add(Draw(w));
					return n < 177;
				});
			}
			finally
			{
				game.Ingame.Font = font;
				Painter.SafeAreaValue = safeArea;
				Painter.Brightness = brightness;
			}

			Assert.Equal(0, held);
			Assert.InRange(counted, 20, 60 * 20);
			GameStatistic statistic = game.GameStatistic;
			// The clock box is the time art tinted by the time colour for the current completion
			// time and difficulty, so the expected pixel is their component-wise product.
			Color time = Multiply(TexColor(level, "time"), statistic.WorldInfo.GetTimeColor((int)statistic.GameCompletiontime, statistic.GameDifficulty).ToColor());
			Color lasche = TexColor(level, "lasche"), boss = TexColor(level, "boss_idle_right");
			// the clock's box in the time colour; the boss bar only once shown, with a lost life dimmed
			Action<Color, Color[], int, int> near = (expected, screen, x, y) =>
				Assert.True((expected.ToVector3() - screen[y * 1280 + x].ToVector3()).Length() < 0.02f, expected + " at " + x + "," + y + ": " + screen[y * 1280 + x]);
			near(time, frames[0], 1030, 40);
			// Before the boss bar is shown, its place at (1030, 100) is still black.
			near(Color.Black, frames[0], 1030, 100);
			near(lasche, frames[1], 1030, 100);
			near(boss, frames[1], 1061, 100);
			near(boss, frames[1], 1101, 100);
			near(boss, frames[2], 1061, 100);
			// HitCountNormal="2" gives two lives drawn at X 1061 and 1101. After one hit, the
			// second life shows as lasche blended 30 percent toward the boss colour.
			near(Color.Lerp(lasche, boss, 0.3f), frames[2], 1101, 100);
		}

		[Fact]
		public async Task GrindRailIsDrawnWhereTheLevelsCameraSeesIt()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			GameWorld level = game.Ingame.World;
			int safeArea = Painter.SafeAreaValue;
			float brightness = Painter.Brightness;
			Painter.SafeAreaValue = 100;
			Painter.Brightness = 1;
			try
			{
				// the camera looks at the rail; Ingame gives the level's passes its view
				GameWorld world = TestGame.World($"""
					<GameWorld Name="loc_test">
					  <SpriteSheet><SpriteSheet><Animations>{Sheet}</Animations></SpriteSheet></SpriteSheet>
					  <Objects><GrindTrailObject FrameName="rail"><Trail><PhysicTrail><Keys><Vector2>300 -100</Vector2><Vector2>700 -100</Vector2></Keys></PhysicTrail></Trail></GrindTrailObject></Objects>
					</GameWorld>
					""");
				// The rail runs from X 300 to 700 at Y -100. With the camera at (400, -100) it
				// must cover the screen centre, pixel (640, 360).
				world.Camera.SetPosition(new Vector2(400, -100));
				// One update, so the camera position takes effect before drawing.
				world.Update(TestGame.Step);
				// Set on Ingame so ApplyGamePassMatrices uses this world's camera. The level that
				// was loaded before is put back in finally.
				game.Ingame.World = world;
				Painter.Begin();
				game.Ingame.ApplyGamePassMatrices();
				world.Draw();
				Painter.End(new GameTime());
				var pixels = new Color[1280 * 720];
				game.GraphicsDevice.GetBackBufferData(pixels);
				// Needs an exact match of the centre pixel, index 360 * 1280 + 640, with the
				// rail's placeholder colour.
				Assert.Equal(TexColor(world, "rail"), pixels[360 * 1280 + 640]);
			}
			finally
			{
				game.Ingame.World = level;
				Painter.SafeAreaValue = safeArea;
				Painter.Brightness = brightness;
			}
		}

		[Fact]
		public async Task TimeDiamondTakesASecondOffTheClockAndARareOneCollectedBeforeIsGone()
		{
			await TestGame.Enter();
			Vector4 tint = Vector4.Zero;
			Diamond gem = null;
			bool rareGone = false;
			Play("""
				<Diamond UID="gem" FrameName="item" Position="300 0"/>
				<Diamond UID="rare" FrameName="item" Position="500 0" Category="Rare"/>
				""", (n, p, w) =>
			{
				gem = (Diamond)w.FindByUID("gem");
				// Read on frame 2, after the reset on frame 1 has applied the save's collected
				// rare item.
				if (n == 2) rareGone = w.FindByUID("rare").Terminated;
				if (n == 1)
				{
					// the save knows the rare one; the level starts again
					p.Statistic.World.RareCollectables.Collect("rare");
					p.Statistic.WorldInfo.TimeGold = 60000;
					w.Reset();
				}
				// Before the player moves, the time diamond is tinted with the time colour for 60
				// * 20, the value the assertion below rebuilds.
				if (n == 60) tint = ((DrawableGameObject)gem).Tint;
				Hold(n, Keys.Right, 60, 200);
				return n < 200;
			});

			GameStatistic statistic = TestGame.Game.GameStatistic;
			Assert.Equal(statistic.WorldInfo.GetTimeColor(60 * 20, statistic.GameDifficulty), tint);
			Assert.True(gem.Terminated);
			Assert.Equal(1, statistic.World.TimeCollectablesFound);
			// Collecting the one time diamond adds 1000 bonus time, and the completion time is the
			// playtime minus that bonus.
			Assert.Equal(1000, statistic.Bonustime);
			Assert.Equal(statistic.GamePlaytime - 1000, statistic.GameCompletiontime);
			Assert.True(rareGone);
		}

		[Fact]
		public async Task PunkBreaksABrickThatACheckpointRestoresAndABumpPopsABonusItemToCollect()
		{
			await TestGame.Enter();
			float stopped = 0, passed = 0;
			bool broken = false, back = false;
			Play("""<Brick UID="brick" FrameName="brick" DestroyFrameName="crumbs" Position="520 0"/>""", (n, p, w) =>
			{
				// Right is held from frame 1 to 130. The brick at X 520 stops the player at 504,
				// which is 520 less the same 16 the wall test subtracts from the player's
				// position.
				Hold(n, Keys.Right, 1, 130);
				if (n == 80)
				{
					// the brick stops a plain player; a punk (as the punk powerup makes it) breaks it
					stopped = p.Position.X;
					p.Interaction.ActivateAbility(PlayerAbility.Punk);
				}
				if (n == 130)
				{
					broken = w.FindByUID("brick").Terminated;
					passed = p.Position.X;
					// Restores the last checkpoint on frame 130. The run returns false only on
					// frame 131, so the final value of back is read one frame after the restore.
					w.CheckpointedHandler.Restore(w);
				}
				back = !w.FindByUID("brick").Terminated;
				return n < 131;
			});
			Assert.Equal(504, stopped, 1);
			Assert.True(broken);
			// 584 is the brick's X 520 plus its 64-pixel frame width, so the player must have gone
			// through where the brick stood.
			Assert.True(passed > 584);
			Assert.True(back);

			// jumping against a bonus brick from below pops its item onto it; up there the player takes it
			int phase = 0;
			BouncingCollectable item = null;
			Play("""<BrickBonus UID="bonus" FrameName="brick" BonusFrameName="item" Position="80 -96" BonusCount="1"/>""", (n, p, w) =>
			{
				// A short jump on frames 5 to 8 bumps the bonus brick from below. The first live
				// BouncingCollectable seen afterwards is kept as the item.
				Hold(n, Keys.Space, 5, 8);
				item = item ?? w.Objects.OfType<BouncingCollectable>().FirstOrDefault(c => !c.Terminated);
				if (phase == 0 && n > 60)
				{
					TestGame.Key(Keys.Right, true);
					phase = 1;
				}
				else if (phase == 1 && p.Position.X > 200)
				{
					TestGame.Key(Keys.Right, false);
					TestGame.Key(Keys.Left, true);
					TestGame.Key(Keys.Space, true);
					phase = 2;
				}
				else if (phase == 2 && p.Position.X < 140)
				{
					TestGame.Key(Keys.Left, false);
					phase = 3;
				}
				if (phase == 2 && p.StateHandler.Current == "jump" && p.StateHandler.ElapsedMilliseconds > 220)
					TestGame.Key(Keys.Space, false);
				// Stops at frame 200 or as soon as the item has been taken.
				return n < 200 && (item == null || !item.Terminated);
			});
			Assert.NotNull(item);
			Assert.True(item.Terminated);
		}

		[Fact]
		public async Task PowerupFliesItsTrailToThePlayerFreezesItAndMakesItPunk()
		{
			await TestGame.Enter();
			Vector2 reached = Vector2.Zero, frozenAt = Vector2.Zero, leftAt = Vector2.Zero;
			Texture2D look = null, punkLook = null;
			bool noneGone = false, taken = false;
			List<string> states = Play("""
				<Powerup UID="punk" FrameName="item" Position="150 0">
				  <Trail><Trail Duration="200"><Keys><Vector2>150 0</Vector2><Vector2>120 -8</Vector2></Keys></Trail></Trail>
				</Powerup>
				<Powerup UID="none" FrameName="item" Position="400 0" PowerupType="None"/>
				""", (n, p, w) =>
			{
				string s = p.StateHandler.Current;
				// Only frame 1 counts: a powerup of type None must already be gone there.
				noneGone |= n == 1 && w.FindByUID("none").Terminated;
				Hold(n, Keys.Right, 1, 15);
				// The first powerup frame records where the punk powerup ended up, the end of its
				// trail at (120, -8), and presses Right again. Every later powerup frame
				// overwrites leftAt, so frozenAt equals leftAt only if Right moved nothing.
				if (s == "powerup" && frozenAt == Vector2.Zero)
				{
					// frozen while the powerup plays, whatever the pad says
					reached = w.FindByUID("punk").Position;
					frozenAt = p.Position;
					TestGame.Key(Keys.Right, true);
				}
				if (s == "powerup") leftAt = p.Position;
				// On the first idle frame after the powerup, the animator must use the punk
				// animation's texture and the powerup must be gone.
				if (s == "idle" && frozenAt != Vector2.Zero && look == null)
				{
					look = p.Animator.Texture;
					punkLook = w.SpriteSheet["punk"].Tex2D;
					taken = w.FindByUID("punk").Terminated;
				}
				return n < 100;
			});

			Assert.True(noneGone);
			Assert.Equal(new Vector2(120, -8), reached);
			Assert.Equal(frozenAt, leftAt);
			Assert.Equal(new[] { "powerup", "idle" }, states.SkipWhile(s => s != "powerup").Take(2));
			// Right is still held from the freeze, so the last logged state is walk.
			Assert.Equal("walk", states[states.Count - 1]);
			Assert.Same(punkLook, look);
			Assert.True(taken);
		}

		[Fact]
		public async Task ShotsFlyFromTheMuzzleAndKillTheEnemyTheyHit()
		{
			await TestGame.Enter();
			// without a shot powerup X throws nothing; with it a shot flies ahead into the enemy walking up
			int early = -1;
			EnemyBase foe = null;
			PlayerShotSimple shot = null;
			Play("""
				<Powerup FrameName="item" Position="110 0" PowerupType="Shot"/>
				<GenericEnemy UID="foe" FrameName="foe" MoveFrameName="foe" DieFrameName="foe" Position="350 0" Velocity="0.05"/>
				""", (n, p, w) =>
			{
				Hold(n, Keys.X, 3, 5);
				// Counts live shots one frame after the first press on frames 3 to 5, before the
				// powerup has been taken.
				if (n == 6) early = w.Objects.OfType<PlayerShotSimple>().Count(o => !o.Terminated);
				Hold(n, Keys.X, 40, 42);
				// Keeps the first live shot after the second press, on frames 40 to 42, so its
				// Terminated state can be checked after the run.
				shot = shot ?? w.Objects.OfType<PlayerShotSimple>().FirstOrDefault(o => !o.Terminated);
				foe = (EnemyBase)w.FindByUID("foe");
				return n < 70;
			});
			Assert.Equal(0, early);
			Assert.True(shot.Terminated);
			Assert.False(foe.Interaction.HasAbility(InteractionAbility.Death));

			// a bouncy shot hops along the floor to a far enemy
			int bounces = 0;
			float fall = 0;
			Play("""
				<Powerup FrameName="item" Position="110 0" PowerupType="BouncyShot"/>
				<JumpingEnemy UID="foe" FrameName="foe" Position="700 0"/>
				""", (n, p, w) =>
			{
				Hold(n, Keys.X, 40, 42);
				PlayerShotBouncy bouncy = w.Objects.OfType<PlayerShotBouncy>().FirstOrDefault(o => !o.Terminated);
				if (bouncy != null)
				{
					// Counts a bounce when the shot was moving down on the previous frame (Y grows
					// downward) and now collides at its bottom.
					if (fall > 0 && bouncy.CollisionResult.Bottom) bounces++;
					fall = bouncy.CollisionResult.Movement.Y;
				}
				foe = (EnemyBase)w.FindByUID("foe");
				return n < 100;
			});
			Assert.True(bounces >= 2);
			Assert.False(foe.Interaction.HasAbility(InteractionAbility.Death));
		}

		[Fact]
		public async Task EnemiesKillThePlayerTheyTouchAndDieOfStompsTriggersAndAsManyHitsAsTheDifficultyAsks()
		{
			await TestGame.Enter();
			int deaths = 0;
			Play("""<GenericEnemy FrameName="foe" MoveFrameName="foe" Position="300 0"/>""", (n, p, w) =>
			{
				// The run stops at the first death or after 120 frames, so exactly one death is
				// expected.
				deaths = p.Statistic.Player.DeathCount;
				return n < 120 && deaths == 0;
			});
			Assert.Equal(1, deaths);

			// jumping on a walker bounces off it; a zone sending ActionButtonA finishes the one standing further on
			EnemyBase walker = null, stander = null;
			int at = 0;
			List<string> states = Play("""
				<GenericEnemy UID="walker" FrameName="foe" MoveFrameName="foe" DieFrameName="crumbs" Position="200 0" Velocity="0.02"/>
				<JumpingEnemy UID="stander" FrameName="foe" Position="750 0"/>
				<TriggerObject Position="600 -100" HitBox="0 0 50 101" EnterAction="ActionButtonA"><Targets><HashString>stander</HashString></Targets></TriggerObject>
				""", (n, p, w) =>
			{
				walker = (EnemyBase)w.FindByUID("walker");
				stander = (EnemyBase)w.FindByUID("stander");
				// at records the frame when the walker comes within 45 of the player. The jump
				// follows on that frame, and Right is held from 60 frames later toward the trigger
				// and the stander.
				if (at == 0 && walker.Position.X - p.Position.X < 45) at = n;
				if (at > 0)
				{
					Hold(n, Keys.Space, at, at + 15);
					Hold(n, Keys.Right, at + 60, -1);
				}
				// Keeps running until 200 frames after the jump, and stops earlier once the
				// stander no longer has the Death ability.
				return at == 0 || n < at + 200 && stander.Interaction.HasAbility(InteractionAbility.Death);
			});
			Assert.Contains("bounce", states);
			Assert.Equal(0, TestGame.Game.GameStatistic.Player.DeathCount);
			Assert.False(walker.Interaction.HasAbility(InteractionAbility.Death));
			Assert.False(stander.Interaction.HasAbility(InteractionAbility.Death));

			// the boss takes one hit on easy and three on hard, each as the player deals it
			var lives = new List<int>();
			StalkerEnemy boss = null;
			Play("""<StalkerEnemy UID="boss" FrameName="foe" MoveFrameName="foe" HitFrameName="crumbs" DieFrameName="foe" Looptype="Once" Position="700 0" Velocity="0" HitCountEasy="1" HitCountHard="3"/>""", (n, p, w) =>
			{
				boss = (StalkerEnemy)w.FindByUID("boss");
				var life = new LifeInfo();
				// Frames 1 and 2 reset the level under Easy and then Hard and record the total
				// lives: 1, then 3. Hits on frames 30, 60 and 90 then leave 2, 1 and 0. Frame 90
				// is still run, because the return only ends the run after it.
				if (n == 1 || n == 2)
				{
					p.Statistic.GameDifficulty = n == 1 ? GameDifficulty.Easy : GameDifficulty.Hard;
					w.Reset();
					boss.GetLifeInfo(ref life);
					lives.Add(life.TotalLives);
				}
				if (n % 30 == 0)
				{
					var fight = (EnemyFightInteractionProperty)boss.Interaction.GetProperty(InteractionAbility.EnemyFight);
					var context = new EnemyFightInteractionProperty.Context();
					fight.Execute(p.Interaction, ref context);
					boss.GetLifeInfo(ref life);
					lives.Add(life.CurrentLives);
				}
				return n < 90;
			});
			// The statistic is shared by later tests, so the difficulty goes back to Normal.
			TestGame.Game.GameStatistic.GameDifficulty = GameDifficulty.Normal;
			Assert.Equal(new[] { 1, 3, 2, 1, 0 }, lives);
			Assert.False(boss.Interaction.HasAbility(InteractionAbility.Death));
		}

		[Fact]
		public async Task HazardsStunOrKillThePlayerAndKeepToTheirDifficulty()
		{
			await TestGame.Enter();
			// a stone falling where the player stands stuns it; spikes made for hard do not exist on normal
			bool crashed = false, spikes = true;
			var stone = new List<string>();
			List<string> states = Play("""
				<FallingDeath UID="stone" FrameName="item" ReleaseFrameName="crumbs" CrashFrameName="crumbs" StunPlayer="true" KillPlayer="false">
				  <Trail><Trail><Keys><Vector2>100 -300</Vector2><Vector2>140 0</Vector2></Keys></Trail></Trail>
				</FallingDeath>
				<GenericDeath UID="spikes" FrameName="item" Position="250 0" LayerId="Guts" MinimumDifficulty="Hard"/>
				""", (n, p, w) =>
			{
				crashed = w.FindByUID("stone").Terminated;
				// Records the stone's state changes the same way Play records the player's.
				string s = TestGame.Field<StateHandler>(w.FindByUID("stone"), "StateHandler").Current;
				if (stone.Count == 0 || stone[stone.Count - 1] != s) stone.Add(s);
				// Turns false on any frame where the spikes are terminated, so the assertion needs
				// them gone on normal difficulty.
				spikes &= !w.FindByUID("spikes").Terminated;
				Hold(n, Keys.Right, 100, 150);
				return n < 150;
			});
			Assert.Equal(new[] { "stun", "idle", "walk" }, states.SkipWhile(s => s != "stun").Take(3));
			Assert.Equal(new[] { "idle", "release", "fall" }, stone.Take(3));
			Assert.True(crashed);
			Assert.False(spikes);
			Assert.Equal(0, TestGame.Game.GameStatistic.Player.DeathCount);

			// a plant spits a copy of its prototype from the hazard pool onto the player that lingers below it
			bool spat = false;
			int deaths = 0;
			// The prototype is placed far off at (-500, -500). The plant spits copies from the
			// pool of PoolableFallingDeath objects that the level keeps.
			Play("""
				<FallingDeath UID="seed" FrameName="item" Position="-500 -500"/>
				<SplitPlant FrameName="item" OpenFrameName="crumbs" PrototypeUID="seed" SpitOffset="0 -150">
				  <Trail><Trail><Keys><Vector2>200 -200</Vector2><Vector2>260 0</Vector2></Keys></Trail></Trail>
				</SplitPlant>
				""", (n, p, w) =>
			{
				Hold(n, Keys.Right, 5, 25);
				spat |= w.Objects.OfType<PoolableFallingDeath>().Any(o => !o.Terminated);
				deaths = p.Statistic.Player.DeathCount;
				// Stops at the first death or after 150 frames.
				return n < 150 && deaths == 0;
			});
			Assert.True(spat);
			Assert.Equal(1, deaths);
		}

		/// <summary>Draws the world as Ingame does and returns the screen.</summary>
		static Color[] Draw(GameWorld world)
		{
			// The back buffer is read as 1280 by 720, the size of the returned array.
			Painter.Begin();
			world.Draw();
			Painter.End(new GameTime());
			var pixels = new Color[1280 * 720];
			TestGame.Game.GraphicsDevice.GetBackBufferData(pixels);
			return pixels;
		}

		/// <summary>The colour of an animation's placeholder art.</summary>
		static Color TexColor(GameWorld world, string animation)
		{
			var pixel = new Color[1];
			// The top-left texel of mip level 0 of the animation's texture.
			world.SpriteSheet[animation].Tex2D.GetData(0, new Rectangle(0, 0, 1, 1), pixel, 0, 1);
			return pixel[0];
		}

		static Color Multiply(Color a, Color b)
		{
			// Component-wise product of the normalized RGBA values, the way a tint colours a
			// texture.
			return new Color(a.ToVector4() * b.ToVector4());
		}
	}
}
