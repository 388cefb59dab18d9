/*
 * Plays the shipped level 2 through the real game loop and checks level mechanics in small worlds.
 * EnterLevel starts the level through the loader, Tap presses a key on the keyboard-driven pad and
 * waits for switches and menu blends, and WalkFrom places the player and holds Right until a
 * condition holds. The helpers read Ingame's private state handler, GUI managers and focused
 * widgets through TestGame.Field, so they depend on those field names. The later tests build
 * worlds through PlayerTests.Play, wrapped by the local Play, which drops the player from a "sky"
 * checkpoint or walks it right. Many tests end with MusicPlayer.Instance.Stop, since that player
 * is shared by the whole collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>The shipped level 2 as the program runs it (loader, get-ready, game, pause and complete states, their
	/// menus driven by keys), and the level mechanics the player meets in it, in small worlds.</summary>
	[Collection("Game")]
	public class IngameFlowTests
	{
		static Game1 Game { get { return TestGame.Game; } }
		/// <summary>
		/// Each access reads Ingame's private _stateHandler again, so it follows whatever handler
		/// Ingame holds at that moment.
		/// </summary>
		static GameStateHandler States { get { return TestGame.Field<GameStateHandler>(Game.Ingame, "_stateHandler"); } }
		static Player Player { get { return (Player)Game.Ingame.Player; } }
		static GameWorld World { get { return Game.Ingame.World; } }

		/// <summary>Starts level 2 as the menu does, with a new statistic, and leaves the get-ready screen with A.</summary>
		static void EnterLevel()
		{
			// This is the game's own state handler, distinct from Ingame's handler read by States.
			var gameStates = TestGame.Field<GameStateHandler>(Game, "_stateHandler");
			// A fresh statistic per run, so deaths, playtime and completion start from zero.
			Game.GameStatistic = new GameStatistic(Game, Game.GameWorldInfoCollection);
			Game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Ingame, FileName = "level2" }, null, null, null);
			// Once the game reaches a loaded "ingame" with no transition running, Ingame itself
			// must stand in "getready".
			Assert.True(TestGame.Run(() => Game.ActiveStateName == "ingame" && Game.Ingame.IsLoaded && !gameStates.IsTransitioning));
			Assert.Equal("getready", (string)States.Current);
			// Space acts as the pad's A button and leaves get-ready.
			Tap(Keys.Space);
			Assert.Equal("game", (string)States.Current);
		}

		/// <summary>Presses and releases a key, then runs frames until the game's and Ingame's switches are done and a menu
		/// group shown has blended in.</summary>
		static void Tap(Keys key)
		{
			TestGame.Key(key, true);
			// The key stays down for three frames before it is released.
			TestGame.Run(() => false, 3);
			TestGame.Key(key, false);
			var gameStates = TestGame.Field<GameStateHandler>(Game, "_stateHandler");
			// Ingame's handler is only checked while a level is loaded, so the wait also ends
			// after a quit unloads the level.
			TestGame.Run(() => !gameStates.IsTransitioning && (!Game.Ingame.IsLoaded || !States.IsTransitioning));
			// A fixed 20 frames, not a condition.
			TestGame.Run(() => false, 20);
		}

		/// <summary>Puts the player (and the camera) on the ground at x and walks it right until done.</summary>
		static void WalkFrom(float x, Func<bool> done)
		{
			// y -32 is the ground height used throughout; the expected respawn points (1100, -32)
			// and (0, -32) use it too.
			Player.Position = new Vector2(x, -32);
			World.Camera.SetPosition(Player.Position);
			TestGame.Key(Keys.Right, true);
			Assert.True(TestGame.Run(done));
			TestGame.Key(Keys.Right, false);
		}

		static GUIManager Menu(string state)
		{
			// Two reflection steps: first Ingame's state object by field name, such as
			// "_pauseState", then that object's private "_manager".
			return TestGame.Field<GUIManager>(TestGame.Field<object>(Game.Ingame, state), "_manager");
		}

		static string Focus(GUIManager manager)
		{
			// Gives the UID of the widget that the active group currently focuses.
			return TestGame.Field<GUIWidget>(manager.ActiveGroup, "_focusedWidget").UID.ToString();
		}

		[Fact]
		public async Task PauseResumesTheGameAndRestartsFromTheCheckpointReached()
		{
			await TestGame.Enter();
			EnterLevel();
			Assert.EndsWith("Horizons", MusicPlayer.Instance.ActiveSong.Name);
			// Walking from x 1000 past 1250 passes checkpoint2, whose respawn point the restart
			// below checks as (1100, -32).
			WalkFrom(1000, () => Player.Position.X > 1250);
			Assert.Equal("checkpoint2", ((Checkpoint)World.CheckpointedHandler.LastCheckpoint).UID.ToString());

			// Start pauses the game and the music, A on the focused resume goes on
			Tap(Keys.Enter);
			GUIManager pause = Menu("_pauseState");
			Assert.Equal("pause", (string)States.Current);
			Assert.Equal("main.resume", Focus(pause));
			Assert.True(pause.GetWidget("main.restartcheckpoint").Enabled);
			// The media player state shows that the music paused along with the game.
			Assert.Equal(MediaState.Paused, MediaPlayer.State);
			Tap(Keys.Space);
			Assert.Equal("game", (string)States.Current);
			Assert.Equal(MediaState.Playing, MediaPlayer.State);

			// pause again: restart from the checkpoint, yes
			Tap(Keys.Enter);
			// Down moves the focus from main.resume to main.restartcheckpoint, and Space opens
			// that confirm group.
			Tap(Keys.Down);
			Tap(Keys.Space);
			Assert.Equal("restartcheckpoint", pause.ActiveGroup.UID.ToString());
			// Up moves the focus to the confirming choice.
			Tap(Keys.Up);
			Tap(Keys.Space);
			Assert.Equal("game", (string)States.Current);
			// The player is back at checkpoint2's spot, not at the level start.
			Assert.Equal(new Vector2(1100, -32), Player.Position);
			MusicPlayer.Instance.Stop();
		}

		[Fact]
		public async Task RestartAtHardFromThePauseBeginsTheLevelAgainOnHard()
		{
			await TestGame.Enter();
			EnterLevel();
			var diamond = World.FindByUID("diamond1");
			// The diamond near x 300 is collected, which makes it Terminated; the restart must
			// bring it back.
			WalkFrom(300, () => diamond.Terminated);

			Tap(Keys.Enter);
			Tap(Keys.Down);
			Tap(Keys.Space);
			GUIManager pause = Menu("_pauseState");
			Assert.Equal("restart", pause.ActiveGroup.UID.ToString());
			// The restart group opens with focus on restart.normal, and Down picks Hard.
			Assert.Equal("restart.normal", Focus(pause));
			Tap(Keys.Down);
			Tap(Keys.Space);

			// The restart goes back to get-ready, with the statistic active again, playtime at 0
			// and the player at the level start.
			Assert.Equal("getready", (string)States.Current);
			Assert.Equal(GameDifficulty.Hard, Game.GameStatistic.GameDifficulty);
			Assert.True(Game.GameStatistic.IsActive);
			Assert.Equal(0, Game.GameStatistic.GamePlaytime);
			Assert.False(diamond.Terminated);
			Assert.Equal(new Vector2(0, -32), Player.Position);
			MusicPlayer.Instance.Stop();
		}

		[Fact]
		public async Task QuitFromThePauseGoesThroughTheLoaderBackToTheMainMenu()
		{
			await TestGame.Enter();
			// Player one is made active for menu input. Reset in finally keeps this from reaching
			// other tests.
			LogicalPlayerHandler.Instance.SetActivePlayer(PlayerIndex.One);
			try
			{
				// the level is started from the menu, which keeps where it was left
				Game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Menu, FileName = "menu" }, null, null, null);
				Assert.True(TestGame.Run(() => Game.ActiveStateName == "menu"));
				EnterLevel();
				Tap(Keys.Enter);
				// Up from main.resume and Space open the quit group, whose focus starts on
				// quit.no.
				Tap(Keys.Up);
				Tap(Keys.Space);
				GUIManager pause = Menu("_pauseState");
				Assert.Equal("quit.no", Focus(pause));
				// Up moves the focus off quit.no onto the other choice.
				Tap(Keys.Up);
				var states = new List<string>();
				// The key is pressed by hand instead of through Tap, so that the state changes can
				// be recorded while they happen.
				TestGame.Key(Keys.Space, true);
				TestGame.Run(() => false, 3);
				TestGame.Key(Keys.Space, false);
				Assert.True(TestGame.Run(() =>
				{
					if (states.Count == 0 || states[states.Count - 1] != Game.ActiveStateName) states.Add(Game.ActiveStateName);
					// The wait ends only when the menu state has an active GUI group, not merely
					// when the state name is "menu".
					return Game.ActiveStateName == "menu" && TestGame.Field<GUIManager>(Game.Menu, "_manager").ActiveGroup != null;
				}));

				Assert.Equal(new[] { "ingame", "loader", "menu" }, states);
				Assert.Equal("main", TestGame.Field<GUIManager>(Game.Menu, "_manager").ActiveGroup.UID.ToString());
				// Quitting leaves the statistic inactive.
				Assert.False(Game.GameStatistic.IsActive);
			}
			finally
			{
				LogicalPlayerHandler.Instance.Reset();
				MusicPlayer.Instance.Stop();
			}
		}

		[Fact]
		public async Task LevelExitCompletesTheRunKeepsItsGhostAndShowsItsStatistics()
		{
			await TestGame.Enter();
			var ghost = (IGhostService)Game.Services.GetService(typeof(IGhostService));
			EnterLevel();
			// Walking from x 3000 reaches the level exit. The wait lasts until Ingame stands in
			// "complete" with no transition running.
			WalkFrom(3000, () => States.Current == "complete" && !States.IsTransitioning);

			// the run's time, medals, completion, unlock, story, awards and leaderboard entry
			GameStatistic statistic = Game.GameStatistic;
			GameStatistic.WorldStatistic level = statistic.World;
			Assert.False(statistic.IsActive);
			Assert.Null(MusicPlayer.Instance.ActiveSong);
			Assert.True(level.CompletionTime.Valid);
			Assert.True(level.BronzeMedal && level.SilverMedal && level.GoldMedal && level.PlatinMedal);
			// The test expects the Easy and Normal completion flags set and Hard not set for this
			// run.
			Assert.True(level.CompletedEasy && level.CompletedNormal && !level.CompletedHard);
			Assert.False(level.Locked);
			// The story moves on to LevelNr 2.
			Assert.Equal(2, statistic.StoryProgress.LevelNr);
			Assert.True(statistic.Awards.IsUnlocked("award_medal"));
			Assert.True(statistic.Awards.IsUnlocked("award_bad_weeds_grow_tall"));
			var entries = new List<DalriNo.TopScoreEntry>();
			// Leaderboard level 1 holds this level's entries; its single entry must carry the
			// level's CompletionTime.Min.
			statistic.Leaderboards.GetList(1, null, false, DalriNo.TopScoreFilter.None, entries);
			Assert.Equal((uint)level.CompletionTime.Min, Assert.Single(entries).CompletionTime);
			Assert.False(ghost.GhostRecorder.IsRecording);
			// The recorder has stopped, and its tape was copied into the level statistic: same
			// count, ending past x 3000, where the walk began.
			Assert.Equal(ghost.GhostRecorder.Tape.Count, level.GhostTape.Count);
			Assert.True(level.GhostTape[level.GhostTape.Count - 1].X > 3000);

			// the complete screen shows them
			GUIManager complete = Menu("_completeState");
			Assert.Equal("main", complete.ActiveGroup.UID.ToString());
			// The platin value widget shows the localised "earned" text.
			Assert.Equal(LOC.Instance["loc_level_medal_value_earned"], ((GUITextWidget)complete.GetWidget("main.medal.platin.value")).ComposedText);
			Assert.True(complete.GetWidget("main.continue").Enabled);
		}

		/// <summary>J35, J34, J56: in a trial the story goes on from level 2's complete screen into level 3, whose exit ends
		/// the story with the trial group (buy, quit) over the complete screen.</summary>
		[Fact]
		public async Task InATrialTheStoryEndsAfterTheThirdLevelWithTheTrialGroupOverTheCompleteScreen()
		{
			await TestGame.Enter();
			LogicalPlayerHandler.Instance.SetActivePlayer(PlayerIndex.One);
			try
			{
				EnterLevel();
				WalkFrom(3000, () => States.Current == "complete" && !States.IsTransitioning);
				GUIManager complete = Menu("_completeState");
				Assert.Equal("main", complete.ActiveGroup.UID.ToString());
				// Space on the complete screen's main group goes on to the next level of the
				// story.
				Tap(Keys.Space);
				var gameStates = TestGame.Field<GameStateHandler>(Game, "_stateHandler");
				// The wait lasts until the next level is loaded and Ingame stands in "getready",
				// so the world info can then be checked as level3.
				Assert.True(TestGame.Run(() => Game.ActiveStateName == "ingame" && Game.Ingame.IsLoaded && !gameStates.IsTransitioning && States.Current == "getready"));
				Assert.Equal("level3", Game.GameStatistic.WorldInfo.UID.ToString());
				Tap(Keys.Space);
				// In level 3, walking from x 1900 reaches its exit.
				WalkFrom(1900, () => States.Current == "complete" && !States.IsTransitioning);
				// A further 20 frames pass before the complete screen's group is checked.
				TestGame.Run(() => false, 20);

				Assert.True(Game.GameStatistic.StoryProgress.Completed);
				complete = Menu("_completeState");
				Assert.Equal("trial", complete.ActiveGroup.UID.ToString());
				Assert.Equal("trial.buy", Focus(complete));
				Assert.True(complete.GetWidget("trial.buy").Enabled);
				Assert.True(complete.GetWidget("trial.quit").Enabled);
			}
			finally
			{
				LogicalPlayerHandler.Instance.Reset();
				MusicPlayer.Instance.Stop();
			}
		}

		[Fact]
		public async Task TheBestRunsGhostFollowsItsTapeFromTheRunsStartAndIsOffWithTheSetting()
		{
			await TestGame.Enter();
			EnterLevel();
			var ghost = (IGhostService)Game.Services.GetService(typeof(IGhostService));
			GameStatistic.Configuration config = Game.GameStatistic.Config;
			int safeArea = Painter.SafeAreaValue;
			// SafeAreaValue is changed for this test and put back in finally.
			Painter.SafeAreaValue = 100;
			// the best run rose beside the level start, 4 pixels a frame
			var best = new PlayerGhostTape(600);
			// The best run's frame i is at (200, -100 - 4i); for example, frame 30 is at y -220.
			for (int i = 0; i < 600; i++) best.Add(new Vector2(200, -100 - 4 * i));
			// The tape is copied into the world statistic, where the ghost reads the best run
			// from.
			best.CopyTo(Game.GameStatistic.World.GhostTape);
			try
			{
				// Two checks 30 frames apart, so the drawn ghost must move along with the
				// recorder.
				for (int check = 0; check < 2; check++)
				{
					TestGame.Run(() => false, 30);
					config.ShowGhost = true;
					Color[] on = DrawIngame();
					config.ShowGhost = false;
					// The same frame is drawn with the ghost on and then off; the pixels that
					// differ are the ghost.
					Color[] off = DrawIngame();
					Rectangle drawn = Rectangle.Empty;
					for (int i = 0; i < on.Length; i++)
					{
						// Index i maps to (i % 1280, i / 1280) in the 1280-pixel-wide buffer
						// filled by DrawIngame.
						if (on[i] != off[i]) drawn = drawn.IsEmpty ? new Rectangle(i % 1280, i / 1280, 1, 1) : Rectangle.Union(drawn, new Rectangle(i % 1280, i / 1280, 1, 1));
					}
					// the frame of the run that the recorder is at
					Point at = Vector2.Transform(best[ghost.GhostRecorder.Tape.Count - 1], World.Camera.ViewMatrix).ToPoint();
					// The differing area must contain the best run's point at the recorder's
					// current frame, taken through the camera's view matrix, and stay under 100
					// pixels each way.
					Assert.True(drawn.Contains(at) && drawn.Width < 100 && drawn.Height < 100, $"ghost {drawn}, run at {at}");
				}
			}
			finally
			{
				config.ShowGhost = true;
				Painter.SafeAreaValue = safeArea;
				MusicPlayer.Instance.Stop();
			}
		}

		static Color[] DrawIngame()
		{
			Painter.Begin();
			Game.Ingame.Draw();
			Painter.End(new GameTime());
			// The buffer is fixed at 1280x720, matching the index maths of the ghost test.
			var pixels = new Color[1280 * 720];
			Game.GraphicsDevice.GetBackBufferData(pixels);
			return pixels;
		}

		[Fact]
		public async Task DyingInThePitRespawnsFarBackAtTheLevelStartAndPlaysOn()
		{
			await TestGame.Enter();
			EnterLevel();
			// Positive y lies below the ground at -32, so the player starts inside the pit.
			Player.Position = new Vector2(1500, 200);
			World.Camera.SetPosition(Player.Position);
			Assert.True(TestGame.Run(() => Player.StateHandler.Current == "die"));
			Assert.True(TestGame.Run(() => Player.StateHandler.Current == "idle" && !States.IsTransitioning));
			// With no checkpoint reached, the respawn is the level start at (0, -32), and one
			// death is counted.
			Assert.Equal(new Vector2(0, -32), Player.Position);
			Assert.Equal(1, Game.GameStatistic.PlayerDeathCount);

			// Walking again shows that control came back after the respawn.
			WalkFrom(0, () => Player.Position.X > 100);
			MusicPlayer.Instance.Stop();
		}

		/// <summary>Plays the small world of <see cref="PlayerTests"/> with these objects, the player falling in from the
		/// checkpoint "sky" when there is one, or walking right from the level start when walk is set.</summary>
		static Player Play(string objects, Func<int, Player, GameWorld, bool> frame, bool walk = false)
		{
			return PlayerTests.Play(objects, (n, p, w) =>
			{
				// On the first frame, CheckpointedHandler.Clear is called with the sky checkpoint
				// and then Restore. The grind test expects the player to begin in "fall" from
				// there.
				if (n == 1 && w.FindByUID("sky") is Checkpoint sky)
				{
					w.CheckpointedHandler.Clear(sky);
					w.CheckpointedHandler.Restore(w);
				}
				// With walk set, Right is held from the first frame on and never released here.
				if (n == 1 && walk) TestGame.Key(Keys.Right, true);
				return frame(n, p, w);
			});
		}

		[Fact]
		public async Task RidesASinkingElevatorDownAndAConveyerAlong()
		{
			await TestGame.Enter();
			float sunk = 0, carried = 0;
			FallingElevator drop = null;
			Player player = Play("""
				<Checkpoint UID="sky" FrameName="item" Position="300 -300"/>
				<FallingElevator UID="drop" FrameName="lift" Position="260 -200" Length="100"/>
				<Conveyer FrameName="bridge" Position="500 0" Speed="200"/>
				""", (n, p, w) =>
			{
				drop = (FallingElevator)w.FindByUID("drop");
				// By frame 60 the player has ridden the elevator to the end of its length: -200 +
				// 100 gives the expected -100.
				if (n == 60)
				{
					sunk = p.Position.Y;
					TestGame.Key(Keys.Right, true);
				}
				// On the first frame that the player's Elevator is the Conveyer, Right is released
				// and x is recorded.
				if (carried == 0 && p.Elevator is Conveyer)
				{
					TestGame.Key(Keys.Right, false);
					carried = p.Position.X;
				}
				return n < 200;
			});

			// rode the elevator down its length, which went back up once left; stood still on the running conveyer
			Assert.Equal(-100, sunk, 1);
			// After being left, the elevator is back at its starting y of -200.
			Assert.Equal(-200, drop.Position.Y, 1);
			Assert.True(carried > 400);
			Assert.Equal("idle", (string)player.StateHandler.Current);
			// The player stands idle but is carried past 628 by the running conveyer.
			Assert.True(player.Position.X > 628);
		}

		[Fact]
		public async Task CrumbleBridgeGivesWayUnderThePlayerAndComesBack()
		{
			await TestGame.Enter();
			CrumbleBridge bridge = null;
			int stood = 0, gone = 0, back = 0;
			Player player = Play("""
				<Checkpoint UID="sky" FrameName="item" Position="300 -300"/>
				<CrumbleBridge UID="bridge" FrameName="bridge" ActivatedFrameName="crumble" Position="250 -200" ReappearanceDelay="1000"/>
				""", (n, p, w) =>
			{
				bridge = (CrumbleBridge)w.FindByUID("bridge");
				// An exact y of -200 means the player stands on the bridge top.
				if (stood == 0 && p.Position.Y == -200) stood = n;
				if (gone == 0 && !bridge.Collision.Enabled) gone = n;
				if (gone > 0 && back == 0 && bridge.Collision.Enabled) back = n;
				return back == 0 && n < 300;
			});

			Assert.True(stood > 0 && gone > stood && back > gone);
			// Each frame counts as 20 ms here, so the 1000 ms ReappearanceDelay is about 50
			// frames; the range allows up to 1100 ms.
			Assert.InRange((back - gone) * 20, 1000, 1100);
			// After the bridge gave way, the player ends on the ground at y 0.
			Assert.Equal(0, player.Position.Y, 3);
		}

		[Fact]
		public async Task GrindsDownARailAndJumpsOffItsEnd()
		{
			await TestGame.Enter();
			var states = new List<string>();
			Player player = Play("""
				<Checkpoint UID="sky" FrameName="item" Position="300 -400"/>
				<GrindTrailObject FrameName="item"><Trail><PhysicTrail><Keys><Vector2>200 -300</Vector2><Vector2>600 -100</Vector2></Keys></PhysicTrail></Trail></GrindTrailObject>
				""", (n, p, w) =>
			{
				// A state is appended only when it differs from the last one recorded.
				if (states.Count == 0 || states[states.Count - 1] != p.StateHandler.Current) states.Add(p.StateHandler.Current);
				return n < 100;
			});

			Assert.Equal(new[] { "fall", "grind", "jump" }, states.Take(3));
			// The player ends past the rail's end at x 600, on the ground.
			Assert.True(player.Position.X > 700);
			Assert.Equal(0, player.Position.Y, 3);
		}

		[Fact]
		public async Task TeleporterPutsThePlayerAtTheEndOfItsTrailOnce()
		{
			await TestGame.Enter();
			var arrivals = new List<Vector2>();
			float last = 100;
			bool back = false;
			// an unlimited teleporter without a trail has no target
			Player player = Play("""
				<Teleporter FrameName="item" Position="200 0" Tickets="-1"/>
				<Teleporter FrameName="item" Position="300 0"><Trail><Trail><Keys><Vector2>300 0</Vector2><Vector2>700 -150</Vector2></Keys></Trail></Trail></Teleporter>
				""", (n, p, w) =>
			{
				// A rise of over 100 in x within one frame counts as an arrival by teleport.
				if (p.Position.X - last > 100) arrivals.Add(p.Position);
				// back is set if x ever drops by more than 50 in one frame, which would be a
				// teleport backwards.
				back |= last - p.Position.X > 50;
				// At frame 60 the player is put back at x 100 to walk through both teleporters
				// again. last is updated after this, so the reset is not counted as going back.
				if (n == 60) p.Position = new Vector2(100, 0);
				last = p.Position.X;
				return n < 120;
			}, walk: true);

			// walking through it again goes on: its one ticket is used
			Assert.Equal(new Vector2(700, -150), Assert.Single(arrivals));
			Assert.False(back);
			Assert.True(player.Position.X > 400);
		}

		[Fact]
		public async Task RunningThroughAHangingRopeSwingsIt()
		{
			await TestGame.Enter();
			Vector2[] rest = null;
			float swing = 0;
			Play("""<Rope UID="rope" Position="500 -300"/>""", (n, p, w) =>
			{
				RopePhysic rope = ((Rope)w.FindByUID("rope")).Physic;
				if (n == 300)
				{
					// At frame 300 the rope's points are taken as the rest pose, then the player
					// starts running through the rope.
					rest = Enumerable.Range(0, rope.Count).Select(i => rope[i]).ToArray();
					TestGame.Key(Keys.Right, true);
				}
				// swing is the largest rightward offset of any rope point from its rest position.
				if (rest != null) swing = Math.Max(swing, Enumerable.Range(0, rope.Count).Max(i => rope[i].X - rest[i].X));
				return n < 400;
			});

			Assert.True(swing > 10, "swing " + swing);
		}

		[Fact]
		public async Task TriggeredAttentionBlockLetsThePlayerThroughBlinksAwayAndAFlowerOpensAtTheTouch()
		{
			await TestGame.Enter();
			bool opened = false;
			int hidden = 0, gone = 0;
			Player player = Play("""
				<GenericObject2 UID="flower" FrameName="item" PlayerEnterFrameName="bridge" PlayerEnterDelay="0" Position="250 0" Collidable="false"/>
				<TriggerObject Position="200 -100" HitBox="0 0 50 120" EnterAction="Hide" Tickets="1"><Targets><HashString>block</HashString></Targets></TriggerObject>
				<TriggerAttentionBlock UID="block" FrameName="wall" Position="400 -200"/>
				""", (n, p, w) =>
			{
				// opened is set once the flower's current frame is 128 pixels wide.
				opened |= ((GenericObject2)w.FindByUID("flower")).Animator.Frame.TexFrame.Width == 128;
				var block = (TriggerAttentionBlock)w.FindByUID("block");
				// hidden marks when the block stops colliding, and gone marks when it is
				// terminated.
				if (hidden == 0 && !block.Collision.Enabled) hidden = n;
				if (gone == 0 && block.Terminated) gone = n;
				return n < 150;
			}, walk: true);

			Assert.True(opened);
			// At 20 ms per frame, the gap between hiding and removal must be 1400 to 1700 ms.
			Assert.InRange((gone - hidden) * 20, 1400, 1700);
			Assert.True(player.Position.X > 500);
		}

		[Fact]
		public async Task CameraZoomsInAModifiersZoneStaysOutOfARestrictionAndSnowFollowsIt()
		{
			await TestGame.Enter();
			float left = float.MaxValue;
			Camera camera = null;
			Snow snow = null;
			// The restriction covers x -1000 to 0, so the camera's left edge must never go below
			// 0; left tracks its smallest value.
			Play("""
				<CameraRestriction Position="-1000 -1000" HitBox="0 0 1000 2000"/>
				<InvisibleCameraModifier Position="300 -100" HitBox="0 0 50 100" CameraZoom="0.5" CameraZoomPeriod="200"/>
				<Snow UID="snow"/>
				""", (n, p, w) =>
			{
				camera = w.Camera;
				snow = (Snow)w.FindByUID("snow");
				left = Math.Min(left, camera.ViewRectangle.X);
				return n < 60;
			}, walk: true);

			// The zoom reached in the modifier zone is expected to be exactly 0.5.
			Assert.Equal(0.5f, camera.Zoom);
			Assert.Equal(0, left, 3);
			// The snow must stay within 10 pixels of the camera.
			Assert.InRange(Vector2.Distance(camera.Position, snow.Position), 0, 10);
		}

		[Fact]
		public async Task TutorialMessageBoxFadesInWhileThePlayerIsInItsTriggerZone()
		{
			await TestGame.Enter();
			var alpha = new List<float>();
			MessageBox box = null;
			Play("""
				<TriggerObject Position="200 -100" HitBox="0 0 200 120" EnterAction="Activate" LeaveAction="Decativate"><Targets><HashString>tip</HashString></Targets></TriggerObject>
				<MessageBox UID="tip" FrameName="bridge" Position="300 -200" TextId="loc_tutorial_jump"/>
				""", (n, p, w) =>
			{
				box = (MessageBox)w.FindByUID("tip");
				// The private _alpha is read on every frame.
				alpha.Add(TestGame.Field<float>(box, "_alpha"));
				return n < 150;
			}, walk: true);

			// shown (at full alpha the text is drawn too), then faded out again after the zone
			Assert.Equal(0, alpha[0]);
			Assert.Contains(2f, alpha);
			Assert.Equal(0, alpha[alpha.Count - 1]);
			// The text id resolves to a text other than itself, so LOC holds an entry for it.
			Assert.NotEqual("loc_tutorial_jump", LOC.Instance[box.TextId]);
		}

		[Fact]
		public async Task MusicZonesChangeTheSongAndStopIt()
		{
			await TestGame.Enter();
			// Stopped first, so that played can only catch a song that the zones start.
			MusicPlayer.Instance.Stop();
			string played = null;
			Play("""
				<InvisibleMusic Position="200 -100" HitBox="0 0 50 100" MusicName="Caves" Loop="true"/>
				<InvisibleMusic Position="500 -100" HitBox="0 0 50 100"/>
				""", (n, p, w) =>
			{
				// The first song seen is kept and never overwritten.
				played = played ?? MusicPlayer.Instance.ActiveSong?.Name;
				return n < 100;
			}, walk: true);

			Assert.EndsWith("Caves", played);
			// The second zone names no music, and passing through it leaves no active song.
			Assert.Null(MusicPlayer.Instance.ActiveSong);
		}
	}
}
