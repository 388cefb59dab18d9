/*
 * Runs a Player through a small built world and checks how it moves, dies and collects. Each test
 * passes extra object XML and a per-frame callback to Play, which presses and releases keys and
 * records states or positions. Play puts a stub in place of the ingame state service, gives the
 * game a fresh statistic, builds the world and steps it one frame at a time until the callback
 * returns false. It then puts back the original service and Ingame's player, and the test checks
 * position, state and statistic.
 */
using System;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>The player in a small world of ground and walls, driven by keys through the keyboard's virtual pad.</summary>
	[Collection("Game")]
	public sealed class PlayerTests
	{
		/// <summary>Runs Ingame's switch at once, without its fades.</summary>
		sealed class IngameState : IIngameStateService
		{
			/// <summary>
			/// Reports never paused and ignores restarts, so Switch is the only member that does
			/// anything.
			/// </summary>
			public bool IsPaused { get { return false; } }
			public void RestartLevel(GameDifficulty difficulty) { }
			public void Switch(HashString name, object data, GameStateChangeDelegate change, IGameStateTransition enter, IGameStateTransition leave)
			{
				// Runs the change delegate straight away with its data and skips the enter and
				// leave transitions. A null change does nothing.
				if (change != null) change(data);
			}
		}

		[Fact]
		public async Task StandsIdleThenWalksRightOnTheRightKeyAndStopsAtTheWall()
		{
			await TestGame.Enter();
			string before = null, after = null;
			// The state is read at frame 5 before the key goes down and again at frame 10. The 200
			// frames leave time to reach the wall.
			Player player = Play("", (frame, p, w) =>
			{
				if (frame == 5)
				{
					before = p.StateHandler.Current;
					TestGame.Key(Keys.Right, true);
				}
				if (frame == 10)
					after = p.StateHandler.Current;
				return frame < 200;
			});

			Assert.Equal("idle", before);
			Assert.Equal("walk", after);
			// The wall starts at x 900 and the player's pivot is 16 into its 32-wide frame, so it
			// stops at 900 - 16 = 884 with its feet on the floor at y 0.
			Assert.Equal(new Vector2(900 - 16, 0), player.Position);
		}

		[Fact]
		public async Task JumpsOnAAndLandsOnTheFloorAgain()
		{
			await TestGame.Enter();
			float top = 0;
			bool jumped = false;
			Player player = Play("", (frame, p, w) =>
			{
				// Space is held from frame 5 to 14. The wall spans y -200 to 0 above the floor, so
				// up is negative and top keeps the least y reached.
				if (frame == 5) TestGame.Key(Keys.Space, true);
				if (frame == 15) TestGame.Key(Keys.Space, false);
				top = Math.Min(top, p.Position.Y);
				jumped |= p.StateHandler.Current == "jump";
				return frame < 120;
			});

			Assert.True(jumped);
			Assert.True(top < -100);
			Assert.Equal(0, player.Position.Y, 3);
			Assert.Equal("idle", (string)player.StateHandler.Current);
		}

		[Fact]
		public async Task WalksOffTheFloorsEdgeAndFalls()
		{
			await TestGame.Enter();
			bool fell = false;
			Player player = Play("", (frame, p, w) =>
			{
				// Walking left from x 100 passes the floor's start at x 0. An x below -16 puts the
				// whole 32-wide body past the edge, and a y above 100 means it dropped.
				if (frame == 5) TestGame.Key(Keys.Left, true);
				fell |= p.StateHandler.Current == "fall";
				return frame < 100;
			});

			Assert.True(fell);
			Assert.True(player.Position.X < -16);
			Assert.True(player.Position.Y > 100);
		}

		[Fact]
		public async Task CollectsARareDiamondOnTouch()
		{
			await TestGame.Enter();
			GameObject gem = null;
			// The diamond stands at x 250, and the loop stops as soon as it is terminated.
			Player player = Play("""<Diamond UID="gem" FrameName="item" Position="250 0" Category="Rare"/>""", (frame, p, w) =>
			{
				gem = w.FindByUID("gem");
				if (frame == 5) TestGame.Key(Keys.Right, true);
				return frame < 100 && !gem.Terminated;
			});

			Assert.True(gem.Terminated);
			// An x still short of 250 shows it was collected on touch, before the player reached
			// its position.
			Assert.True(player.Position.X < 250);
			Assert.True(player.Statistic.World.RareCollectables.IsCollected("gem"));
		}

		[Fact]
		public async Task DiesOnADeathObjectAndRespawnsAtTheLastCheckpoint()
		{
			await TestGame.Enter();
			int died = 0;
			// The checkpoint at x 300 lies before the death object at x 450, so it is passed
			// first.
			Player player = Play("""
				<Checkpoint UID="cp" FrameName="item" Position="300 0"/>
				<GenericDeath FrameName="item" Position="450 0" KillPlayer="true" LayerId="Guts"/>
				""", (frame, p, w) =>
			{
				if (frame == 5) TestGame.Key(Keys.Right, true);
				// Records the frame of the first death and releases the key, so the respawned
				// player comes to rest. The loop then runs until the player is idle again.
				if (died == 0 && p.StateHandler.Current == "die")
				{
					died = frame;
					TestGame.Key(Keys.Right, false);
				}
				return died == 0 || p.StateHandler.Current != "idle";
			});

			Assert.True(died > 0);
			Assert.Equal(1, player.Statistic.Player.DeathCount);
			// The respawn position is the checkpoint's own position (300, 0).
			Assert.Equal(new Vector2(300, 0), player.Position);
			Assert.Equal("cp", (string)((Checkpoint)player.World.CheckpointedHandler.LastCheckpoint).UID);
		}

		[Fact]
		public async Task LandsOnAMovingElevatorAndRidesAlong()
		{
			await TestGame.Enter();
			Elevator lift = null;
			float offset = 0;
			Player player = Play("""
				<Checkpoint UID="sky" FrameName="item" Position="600 -300"/>
				<Elevator UID="lift" FrameName="lift" TrailMode="Once">
				  <Trail><Trail Duration="2000"><Keys><Vector2>560 -100</Vector2><Vector2>760 -100</Vector2></Keys></Trail></Trail>
				</Elevator>
				""", (frame, p, w) =>
			{
				lift = (Elevator)w.FindByUID("lift");
				if (frame == 1)
				{
					// Restoring with the sky checkpoint on the first frame makes the player fall
					// from (600, -300) onto the elevator's path at y -100.
					w.CheckpointedHandler.Clear((Checkpoint)w.FindByUID("sky"));
					w.CheckpointedHandler.Restore(w);
				}
				// The gap to the lift at frame 40 is compared at the end. An unchanged gap and an
				// x past 700 show the player rode along.
				if (frame == 40)
					offset = p.Position.X - lift.Position.X;
				return frame < 100;
			});

			// fell from x 600, stands on the top and moved along with the elevator
			Assert.True(player.HasElevator);
			Assert.Equal(-100, player.Position.Y, 3);
			Assert.True(player.Position.X > 700);
			Assert.Equal(offset, player.Position.X - lift.Position.X, 3);
		}

		[Fact]
		public async Task SwimmerOnTheFloorOfTheWaterRisesOnA()
		{
			await TestGame.Enter();
			int pressed = 0;
			float top = 0;
			// The water spans x 200 to 500 and y -100 to 0, under a checkpoint at (300, -200) that
			// the player falls from.
			Player player = Play("""
				<Checkpoint UID="sky" FrameName="item" Position="300 -200"/>
				<InvisibleWater Position="200 -100" HitBox="0 0 300 100"/>
				""", (frame, p, w) =>
			{
				if (frame == 1)
				{
					w.CheckpointedHandler.Clear((Checkpoint)w.FindByUID("sky"));
					w.CheckpointedHandler.Restore(w);
				}
				// fell into the water and sank to its floor: one stroke
				if (pressed == 0 && p.StateHandler.Current == "swim" && p.CollisionResult.Bottom)
				{
					// The stroke's frame is kept. Once it is set, top records the highest point of
					// the rise.
					pressed = frame;
					TestGame.Key(Keys.Space, true);
				}
				if (pressed > 0)
					top = Math.Min(top, p.Position.Y);
				// Ends 50 frames after the stroke, or at frame 300 if the player never reaches the
				// floor of the water.
				return frame < 300 && (pressed == 0 || frame < pressed + 50);
			});

			Assert.True(pressed > 0);
			Assert.True(top < -30);
			Assert.Equal("swim", (string)player.StateHandler.Current);
		}

		/// <summary>
		/// A level as Ingame.Load makes it (replacers, hazard pool, HUD): a floor from x 0 to 1000 at y 0 with a wall from x 900,
		/// the player (32 x 64, feet at its position) standing at x 100 on the level start, and the given objects (and
		/// animations), with a fresh statistic begun on it, Ingame's switches run at once and the player as Ingame's. Each
		/// frame updates the world and asks the callback to go on.
		/// </summary>
		internal static Player Play(string objects, Func<int, Player, GameWorld, bool> frame, string animations = "")
		{
			Game1 game = TestGame.Game;
			// The current service and Ingame's player are kept here so the finally block can
			// restore them for later tests.
			var ingame = (IIngameStateService)game.Services.GetService(typeof(IIngameStateService));
			IPlayableGameObject playing = game.Ingame.Player;
			// The container holds one service per type, so the original is removed before the stub
			// is added.
			game.Services.RemoveService(typeof(IIngameStateService));
			game.Services.AddService(typeof(IIngameStateService), new IngameState());
			try
			{
				// A fresh statistic begun on a world "w" starts death counts and collectables at
				// zero for each test.
				game.GameStatistic = new GameStatistic(game);
				game.GameStatistic.Begin(new GameWorldInfo { UID = "w" });
				GameWorld world = TestGame.World($"""
					<GameWorld Name="loc_test">
					  <SpriteSheet><SpriteSheet><Animations>
					    <SpriteAnimation Name="floor"><Frames><SpriteFrame TexFrame="0 0 1000 40"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="wall"><Frames><SpriteFrame TexFrame="0 0 40 200"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="player"><Frames><SpriteFrame TexFrame="0 0 32 64" Pivot="16 64"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="punk"><Frames><SpriteFrame TexFrame="0 0 32 64" Pivot="16 64"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="powerup"><Frames><SpriteFrame TexFrame="0 0 32 64" Pivot="16 64" Duration="300"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="lift"><Frames><SpriteFrame TexFrame="0 0 96 16"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="item"><Frames><SpriteFrame TexFrame="0 0 32 32" Pivot="16 32"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="bridge"><Frames><SpriteFrame TexFrame="0 0 128 32"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="crumble"><Frames><SpriteFrame TexFrame="0 0 128 32"/><SpriteFrame TexFrame="0 0 128 32"/></Frames></SpriteAnimation>
					    <SpriteAnimation Name="grind_item"><Frames><SpriteFrame TexFrame="0 0 16 16" Pivot="8 8"/></Frames></SpriteAnimation>
					    {animations}
					  </Animations></SpriteSheet></SpriteSheet>
					  <Objects>
					    <GenericObject FrameName="floor"/>
					    <GenericObject FrameName="wall" Position="900 -200"/>
					    <Checkpoint UID="levelstart" FrameName="item" Position="100 0"/>
					    <Player UID="player" FrameName="player" Position="100 0">
					      <StateDefIdle2><PlayerStateDef UpdateGraphic="punk"/></StateDefIdle2>
					      <StateDefPowerup1><PlayerStateDef ActivateGraphic="powerup"/></StateDefPowerup1>
					      <StateDefPowerup2><PlayerStateDef ActivateGraphic="powerup"/></StateDefPowerup2>
					    </Player>
					    {objects}
					  </Objects>
					</GameWorld>
					""", w =>
				{
					// what Ingame.Load gives a level: its object replacers, the hazard pool and the HUD
					w.Optimizers.AddRange(new IGameWorldOptimizer[] { new GenericObjectReplacer(), new GenericDeathReplacer(),
						new InvisibleBlockReplacer(), new InvisibleDeathReplacer(), new InvisibleWaterReplacer() });
					// The pool of falling hazards holds 20, as in a loaded level.
					w.CreatePool(typeof(PoolableFallingDeath), 20);
					w.Add(new IngameHUD());
				});
				var player = (Player)world.FindByUID("player");
				// The built player becomes Ingame's player, so code that reaches it through Ingame
				// finds this one.
				game.Ingame.Player = player;
				TestGame.Frames(n =>
				{
					// The world is updated before the callback, so the callback sees each frame's
					// result. n is the frame number handed through.
					world.Update(TestGame.Step);
					return frame(n, player, world);
				});
				return player;
			}
			finally
			{
				// These steps run even when the callback or the world building throws.
				game.Services.RemoveService(typeof(IIngameStateService));
				game.Services.AddService(typeof(IIngameStateService), ingame);
				game.Ingame.Player = playing;
			}
		}
	}
}
