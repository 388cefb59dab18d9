using System;
using System.IO;
using System.Runtime.InteropServices;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>The player in a small world of ground and walls, driven by keys through the keyboard's virtual pad.</summary>
	[Collection("Game")]
	public sealed class PlayerTests : IDisposable
	{
		const int Right = 0x4000004F, RightScan = 79, Left = 0x40000050, LeftScan = 80, Space = 32, SpaceScan = 44;
		static readonly GameTime Frame = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(20));
		readonly string _root = Directory.CreateTempSubdirectory("player").FullName;

		[DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);

		/// <summary>A key event as the keyboard sends it to SDL.</summary>
		static void Key(bool down, int keycode, int scancode)
		{
			var e = new byte[56];
			BitConverter.GetBytes(down ? 0x300u : 0x301u).CopyTo(e, 0);
			e[12] = (byte)(down ? 1 : 0);
			BitConverter.GetBytes(scancode).CopyTo(e, 16);
			BitConverter.GetBytes(keycode).CopyTo(e, 20);
			SDL_PushEvent(e);
		}

		/// <summary>Runs Ingame's switch at once, without its fades.</summary>
		sealed class IngameState : IIngameStateService
		{
			public bool IsPaused { get { return false; } }
			public void RestartLevel(GameDifficulty difficulty) { }
			public void Switch(HashString name, object data, GameStateChangeDelegate change, IGameStateTransition enter, IGameStateTransition leave)
			{
				if (change != null) change(data);
			}
		}

		sealed class Statistics : IGameStatisticService
		{
			public GameStatistic GameStatistic { get; set; }
		}

		/// <summary>
		/// The window that pumps SDL's events: each Run() handles the waiting events and runs one frame of the components
		/// (the KeyBoard feeds the virtual pad), then stops. One per process, never disposed: a disposed game quits SDL,
		/// and a GL context made after that crashes in Mesa's GLX.
		/// </summary>
		sealed class Pump : Microsoft.Xna.Framework.Game
		{
			public static readonly Pump Instance = new Pump();

			Pump()
			{
				new GraphicsDeviceManager(this);
				IsFixedTimeStep = false;
				Components.Add(KeyBoard.Instance);
			}

			protected override void Update(GameTime gameTime)
			{
				base.Update(gameTime);
				Exit();
			}
		}

		[Fact]
		public void StandsIdleThenWalksRightOnTheRightKeyAndStopsAtTheWall()
		{
			string before = null, after = null;
			Player player = Play("", (frame, p, w) =>
			{
				if (frame == 5)
				{
					before = p.StateHandler.Current;
					Key(true, Right, RightScan);
				}
				if (frame == 10)
					after = p.StateHandler.Current;
				return frame < 200;
			});
			Key(false, Right, RightScan);

			Assert.Equal("idle", before);
			Assert.Equal("walk", after);
			Assert.Equal(new Vector2(900 - 16, 0), player.Position);
		}

		[Fact]
		public void JumpsOnAAndLandsOnTheFloorAgain()
		{
			float top = 0;
			bool jumped = false;
			Player player = Play("", (frame, p, w) =>
			{
				if (frame == 5) Key(true, Space, SpaceScan);
				if (frame == 15) Key(false, Space, SpaceScan);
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
		public void WalksOffTheFloorsEdgeAndFalls()
		{
			bool fell = false;
			Player player = Play("", (frame, p, w) =>
			{
				if (frame == 5) Key(true, Left, LeftScan);
				fell |= p.StateHandler.Current == "fall";
				return frame < 100;
			});
			Key(false, Left, LeftScan);

			Assert.True(fell);
			Assert.True(player.Position.X < -16);
			Assert.True(player.Position.Y > 100);
		}

		[Fact]
		public void CollectsARareDiamondOnTouch()
		{
			GameObject gem = null;
			Player player = Play("""<Diamond UID="gem" FrameName="item" Position="250 0" Category="Rare"/>""", (frame, p, w) =>
			{
				gem = w.FindByUID("gem");
				if (frame == 5) Key(true, Right, RightScan);
				return frame < 100 && !gem.Terminated;
			});
			Key(false, Right, RightScan);

			Assert.True(gem.Terminated);
			Assert.True(player.Position.X < 250);
			Assert.True(player.Statistic.World.RareCollectables.IsCollected("gem"));
		}

		[Fact]
		public void DiesOnADeathObjectAndRespawnsAtTheLastCheckpoint()
		{
			int died = 0;
			Player player = Play("""
				<Checkpoint UID="cp" FrameName="item" Position="300 0"/>
				<GenericDeath FrameName="item" Position="450 0" KillPlayer="true"/>
				""", (frame, p, w) =>
			{
				if (frame == 5) Key(true, Right, RightScan);
				if (died == 0 && p.StateHandler.Current == "die")
				{
					died = frame;
					Key(false, Right, RightScan);
				}
				return died == 0 || p.StateHandler.Current != "idle";
			});

			Assert.True(died > 0);
			Assert.Equal(1, player.Statistic.Player.DeathCount);
			Assert.Equal(new Vector2(300, 0), player.Position);
			Assert.Equal("cp", (string)((Checkpoint)player.World.CheckpointedHandler.LastCheckpoint).UID);
		}

		public void Dispose()
		{
			Directory.Delete(_root, true);
		}

		[Fact]
		public void LandsOnAMovingElevatorAndRidesAlong()
		{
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
					w.CheckpointedHandler.Clear((Checkpoint)w.FindByUID("sky"));
					w.CheckpointedHandler.Restore(w);
				}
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

		/// <summary>
		/// A floor from x 0 to 1000 at y 0 with a wall from x 900, the player (32 x 64, feet at its position) standing at
		/// x 100 on the level start, and the given objects. Each frame updates the world and asks the callback to go on.
		/// </summary>
		Player Play(string objects, Func<int, Player, GameWorld, bool> frame)
		{
			File.WriteAllText(Path.Combine(_root, "w.xml"), $"""
				<GameWorld Name="loc_test">
				  <SpriteSheet><SpriteSheet><Animations>
				    <SpriteAnimation Name="floor"><Frames><SpriteFrame TexFrame="0 0 1000 40"/></Frames></SpriteAnimation>
				    <SpriteAnimation Name="wall"><Frames><SpriteFrame TexFrame="0 0 40 200"/></Frames></SpriteAnimation>
				    <SpriteAnimation Name="player"><Frames><SpriteFrame TexFrame="0 0 32 64" Pivot="16 64"/></Frames></SpriteAnimation>
				    <SpriteAnimation Name="lift"><Frames><SpriteFrame TexFrame="0 0 96 16"/></Frames></SpriteAnimation>
				    <SpriteAnimation Name="item"><Frames><SpriteFrame TexFrame="0 0 32 32" Pivot="16 32"/></Frames></SpriteAnimation>
				  </Animations></SpriteSheet></SpriteSheet>
				  <Objects>
				    <GenericObject FrameName="floor"/>
				    <GenericObject FrameName="wall" Position="900 -200"/>
				    <Checkpoint UID="levelstart" FrameName="item" Position="100 0"/>
				    <Player UID="player" FrameName="player" Position="100 0"/>
				    {objects}
				  </Objects>
				</GameWorld>
				""");
			Microsoft.Xna.Framework.Game game = Pump.Instance;
			var statistic = new GameStatistic(game);
			statistic.Begin(new GameWorldInfo { UID = "w" });
			game.Services.RemoveService(typeof(IGameStatisticService));
			game.Services.AddService(typeof(IGameStatisticService), new Statistics { GameStatistic = statistic });
			game.Services.RemoveService(typeof(IIngameStateService));
			game.Services.AddService(typeof(IIngameStateService), new IngameState());
			var content = new GameContentManager(game.Services, _root);
			GameWorld world = content.Load<GameWorld>("w");
			world.Initialize(game, content);
			var player = (Player)world.FindByUID("player");
			for (int count = 1; count <= 600; count++)
			{
				Pump.Instance.Run();
				world.Update(Frame);
				if (!frame(count, player, world))
					break;
			}
			return player;
		}
	}
}
