using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using EasyStorage;
using Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>Input through the keyboard-driven pad, music, savegame and trial, through the game's own code.</summary>
	[Collection("Game")]
	public class DevicesTests
	{
		[DllImport("libSDL2-2.0.so.0")] static extern int SDL_PushEvent(byte[] sdlEvent);

		/// <summary>Puts a key event into SDL's queue, as the keyboard does (SDL_KEYDOWN/UP with its keycode and scancode).</summary>
		static void Key(bool down, int keycode, int scancode)
		{
			var e = new byte[56];
			BitConverter.GetBytes(down ? 0x300u : 0x301u).CopyTo(e, 0);
			e[12] = (byte)(down ? 1 : 0);
			BitConverter.GetBytes(scancode).CopyTo(e, 16);
			BitConverter.GetBytes(keycode).CopyTo(e, 20);
			SDL_PushEvent(e);
		}

		/// <summary>A window and its loop: runs the frame callback after the components (the KeyBoard among them) until it returns false.</summary>
		class Driver : Microsoft.Xna.Framework.Game
		{
			readonly Func<Microsoft.Xna.Framework.Game, int, GameTime, bool> _frame;
			int _count;

			public Driver(Func<Microsoft.Xna.Framework.Game, int, GameTime, bool> frame)
			{
				// MonoGame defers deleting the GL contexts of a disposed game to the next game's loop, after SDL was quit
				// and started anew, where deleting them crashes: forget them.
				var stale = typeof(Microsoft.Xna.Framework.Graphics.GraphicsDevice).GetField("_disposeContexts", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
				((System.Collections.IList)stale.GetValue(null)).Clear();
				_frame = frame;
				IsFixedTimeStep = false;
				new GraphicsDeviceManager(this);
				Components.Add(KeyBoard.Instance);
				GuideProxy.Instance.Initialize(this);
			}

			protected override void Update(GameTime gameTime)
			{
				base.Update(gameTime);
				if (!_frame(this, ++_count, gameTime) || gameTime.TotalGameTime.TotalSeconds > 20) Exit();
			}
		}

		/// <summary>Runs a window until the frame callback returns false, then disposes it (an undisposed game's platform
		/// would quit SDL from the finalizer thread during a later test).</summary>
		static void Run(Func<Microsoft.Xna.Framework.Game, int, GameTime, bool> frame)
		{
			using (var driver = new Driver(frame)) driver.Run();
		}

		static Game1 _game;
		/// <summary>The game, made once and kept (it is never run; its Ingame is).</summary>
		static Game1 Game1 { get { return _game ?? (_game = new Game1()); } }

		[Fact]
		public void IngamePausesWhenEnterPressesStartOnTheVirtualPad()
		{
			Ingame ingame = Game1.Ingame;
			var pauseFrames = new List<int>();
			Run((game, frame, gameTime) =>
			{
				ingame.Update(gameTime);
				if (ingame.CheckToPause()) pauseFrames.Add(frame);
				if (frame == 5) Key(true, 13, 40);
				if (frame == 9) Key(false, 13, 40);
				return frame < 12;
			});

			// once, after the key went down and before it went up (held Start is no new click)
			Assert.InRange(Assert.Single(pauseFrames), 6, 9);
		}

		[Fact]
		public void JukeboxPlaysTheSongItAsksForThroughTheMusicPlayer()
		{
			GUIManager manager = null;
			Microsoft.Xna.Framework.Media.Song queued = null;
			Run((game, frame, gameTime) =>
			{
				if (frame == 1)
				{
					manager = LoadMenu(game);
					new GUIScreenJukebox(manager);
					MusicPlayer.Instance.Stop();
					// showing the jukebox asks for its first song, "Menu", which it loads from the music folder
					manager.PushGroup("jukebox");
				}
				manager.World.Update(gameTime);
				queued = Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong;
				return MusicPlayer.Instance.ActiveSong == null;
			});

			Assert.True(MusicPlayer.Instance.Contains("Menu"));
			Assert.EndsWith("Menu", MusicPlayer.Instance.ActiveSong.Name);
			Assert.Same(MusicPlayer.Instance.ActiveSong, queued);
			MusicPlayer.Instance.Stop();
		}

		[Fact]
		public void TheTrialOffersTheBuyButtonAndTheMarketplaceSellsNothing()
		{
			GUILiveButtons live = null;
			GUIManager manager = null;
			var guideOpen = new List<int>();
			Run((game, frame, gameTime) =>
			{
				if (frame == 1)
				{
					manager = LoadMenu(game);
					live = new GUILiveButtons(manager);
					live.AddBuyButton("main.buy");
					LogicalPlayerHandler.Instance.SetActivePlayer(PlayerIndex.One);
					manager.PushGroup("main", "main.buy", true, true);
				}
				live.Update(gameTime);
				manager.World.Update(gameTime);
				if (GuideProxy.Instance.IsVisible) guideOpen.Add(frame);
				// Space is A: press and release it on the focused buy button
				if (frame == 20) Key(true, 32, 44);
				if (frame == 24) Key(false, 32, 44);
				return frame < 30;
			});

			GUIWidget buy = manager.GetWidget("main.buy");
			try
			{
				Assert.True(buy.Enabled);
				Assert.Single(guideOpen);
				Assert.True(GuideProxy.Instance.IsTrialMode);
				Guide.SimulateTrialMode = false;
				live.Update(new GameTime());
				Assert.False(buy.Enabled);
			}
			finally
			{
				Guide.SimulateTrialMode = true;
				LogicalPlayerHandler.Instance.Reset();
			}
		}

		/// <summary>A game that offers its statistic to the savegame, as Game1 does.</summary>
		sealed class StatisticGame : Microsoft.Xna.Framework.Game, IGameStatisticService
		{
			public StatisticGame() { Services.AddService(typeof(IGameStatisticService), this); }
			public GameStatistic GameStatistic { get; set; }
		}

		[Fact]
		public void SavegameSavesTheStatisticAndANewRunLoadsItBack()
		{
			string folder = Directory.CreateTempSubdirectory("devices-save").FullName;
			SaveDevice.Folder = folder;
			using (var game = new StatisticGame())
			{
				try
				{
					Savegame.Instance.Initialize(game, PlayerIndex.One);
					game.GameStatistic = new GameStatistic(game);
					game.GameStatistic.Config.MusicVolume = 37;
					bool saved = false;
					Pump(game, () => Savegame.Instance.IsReady);
					Savegame.Instance.SaveAsync((s, e) => { Assert.Null(e.Error); saved = true; });
					Pump(game, () => saved);

					// a new run: a new save device and a fresh statistic
					Savegame.Instance.Initialize(game, PlayerIndex.One);
					game.GameStatistic = new GameStatistic(game);
					bool? exists = null, loaded = null;
					Pump(game, () => Savegame.Instance.IsReady);
					Savegame.Instance.ExistsAsync((s, e) => exists = e.Result);
					Pump(game, () => exists != null);
					Savegame.Instance.LoadAsync((s, e) => loaded = e.Error == null);
					Pump(game, () => loaded != null);

					Assert.True(exists);
					Assert.True(loaded);
					Assert.Equal(37, game.GameStatistic.Config.MusicVolume);
				}
				finally
				{
					Directory.Delete(folder, true);
				}
			}
		}

		/// <summary>Updates the game's save device (it raises its events there) until the condition holds.</summary>
		static void Pump(Microsoft.Xna.Framework.Game game, Func<bool> done)
		{
			for (int i = 0; i < 1000 && !done(); i++)
			{
				foreach (SaveDevice device in game.Components.OfType<SaveDevice>().ToList()) device.Update(new GameTime());
				Thread.Sleep(10);
			}
			Assert.True(done());
		}

		/// <summary>A small menu world of the game's GUI objects: the GUI manager, the main group with its buy button, the jukebox.</summary>
		static GUIManager LoadMenu(Microsoft.Xna.Framework.Game game)
		{
			string root = Directory.CreateTempSubdirectory("devices").FullName;
			Directory.CreateDirectory(Path.Combine(root, "Fonts"));
			File.Copy(Path.Combine(AppContext.BaseDirectory, "Content", "Fonts", "font.ttf"), Path.Combine(root, "Fonts", "font.ttf"));
			File.WriteAllText(Path.Combine(root, "menu.xml"), """
				<GameWorld Name="menu">
				  <Objects>
				    <GUIManager UID="guimanager"/>
				    <GUIGroup UID="main" Position="0 0" DefaultFocus="main.buy"/>
				    <GUITextWidget UID="main.buy" Position="0 0"/>
				    <GUIGroup UID="jukebox" Position="2000 0"/>
				  </Objects>
				</GameWorld>
				""");
			try
			{
				var content = new GameContentManager(game.Services, root);
				GameWorld world = content.Load<GameWorld>("menu");
				world.Initialize(game, content);
				return world.FindByUID("guimanager") as GUIManager;
			}
			finally
			{
				Directory.Delete(root, true);
			}
		}
	}
}
