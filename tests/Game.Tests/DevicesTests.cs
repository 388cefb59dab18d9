using System.Collections.Generic;
using System.Threading.Tasks;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>Input through the keyboard-driven pad, music, savegame and trial, through the game's own code.</summary>
	[Collection("Game")]
	public class DevicesTests
	{
		[Fact]
		public async Task IngamePausesWhenEnterPressesStartOnTheVirtualPad()
		{
			await TestGame.Enter();
			Ingame ingame = TestGame.Game.Ingame;
			ingame.Deactivate(); // no level running, whatever ran before
			var pauseFrames = new List<int>();
			TestGame.Frames(frame =>
			{
				ingame.Update(TestGame.Step);
				if (ingame.CheckToPause()) pauseFrames.Add(frame);
				// Enter is Start on the keyboard-driven pad: down at frame 5, up at frame 9.
				if (frame == 5) TestGame.Key(Keys.Enter, true);
				if (frame == 9) TestGame.Key(Keys.Enter, false);
				return frame < 12;
			});

			// once, after the key went down and before it went up (held Start is no new click)
			Assert.InRange(Assert.Single(pauseFrames), 6, 9);
		}

		[Fact]
		public async Task JukeboxPlaysTheSongItAsksForThroughTheMusicPlayer()
		{
			await TestGame.Enter();
			GUIManager manager = LoadMenu();
			new GUIScreenJukebox(manager);
			// Stops any song left from an earlier test, so a song playing afterwards must have
			// come from the jukebox.
			MusicPlayer.Instance.Stop();
			// showing the jukebox asks for its first song, "Menu", which it loads from the music folder
			manager.PushGroup("jukebox");
			TestGame.WaitFor(() =>
			{
				// Updating the world drives the jukebox screen, which asks for its song.
				manager.World.Update(TestGame.Step);
				return MusicPlayer.Instance.ActiveSong != null;
			});

			Assert.True(MusicPlayer.Instance.Contains("Menu"));
			Assert.EndsWith("Menu", MusicPlayer.Instance.ActiveSong.Name);
			// The song MusicPlayer reports is the very one in the MediaPlayer queue.
			Assert.Same(MusicPlayer.Instance.ActiveSong, Microsoft.Xna.Framework.Media.MediaPlayer.Queue.ActiveSong);
			MusicPlayer.Instance.Stop();
		}

		[Fact]
		public async Task TheTrialOffersTheBuyButtonAndTheMarketplaceSellsNothing()
		{
			await TestGame.Enter();
			GUIManager manager = LoadMenu();
			var live = new GUILiveButtons(manager);
			live.AddBuyButton("main.buy");
			// The buy button acts for an active player; Reset in finally clears it for the other
			// tests.
			LogicalPlayerHandler.Instance.SetActivePlayer(PlayerIndex.One);
			// Pushes main with the buy button focused, so that A lands on it.
			manager.PushGroup("main", "main.buy", true, true);
			var guideOpen = new List<int>();
			try
			{
				TestGame.Frames(frame =>
				{
					live.Update(TestGame.Step);
					manager.World.Update(TestGame.Step);
					if (GuideProxy.Instance.IsVisible) guideOpen.Add(frame);
					// Space is A: press and release it on the focused buy button
					if (frame == 20) TestGame.Key(Keys.Space, true);
					if (frame == 24) TestGame.Key(Keys.Space, false);
					return frame < 30;
				});

				GUIWidget buy = manager.GetWidget("main.buy");
				Assert.True(buy.Enabled);
				// One press opens the guide exactly once.
				Assert.Single(guideOpen);
				Assert.True(GuideProxy.Instance.IsTrialMode);
				// Leaving trial mode: the next live-buttons update disables the buy button.
				Guide.SimulateTrialMode = false;
				live.Update(new GameTime());
				Assert.False(buy.Enabled);
			}
			finally
			{
				// Trial mode is what the other tests expect, so it is restored even when an assert
				// fails.
				Guide.SimulateTrialMode = true;
				LogicalPlayerHandler.Instance.Reset();
			}
		}

		[Fact]
		public async Task SavegameSavesTheStatisticAndANewRunLoadsItBack()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			// Saves go under the test root.
			SaveDevice.Folder = TestGame.Root();
			Savegame.Instance.Initialize(game, PlayerIndex.One);
			game.GameStatistic = new GameStatistic(game);
			game.GameStatistic.Config.MusicVolume = 37;
			bool saved = false;
			// Initialize completes asynchronously, so each call first waits for IsReady.
			TestGame.WaitFor(() => Savegame.Instance.IsReady);
			Savegame.Instance.SaveAsync((s, e) => { Assert.Null(e.Error); saved = true; });
			TestGame.WaitFor(() => saved);

			// a new run: a new save device and a fresh statistic
			Savegame.Instance.Initialize(game, PlayerIndex.One);
			// A fresh statistic starts with the default volume, so a 37 after loading can only
			// come from the file.
			game.GameStatistic = new GameStatistic(game);
			bool? exists = null, loaded = null;
			TestGame.WaitFor(() => Savegame.Instance.IsReady);
			Savegame.Instance.ExistsAsync((s, e) => exists = e.Result);
			TestGame.WaitFor(() => exists != null);
			Savegame.Instance.LoadAsync((s, e) => loaded = e.Error == null);
			TestGame.WaitFor(() => loaded != null);

			Assert.True(exists);
			Assert.True(loaded);
			Assert.Equal(37, game.GameStatistic.Config.MusicVolume);
		}

		/// <summary>A small menu world of the game's GUI objects: the GUI manager, the main group with its buy button, the jukebox.</summary>
		static GUIManager LoadMenu()
		{
			GameWorld world = TestGame.World("""
				<GameWorld Name="menu">
				  <Objects>
				    <GUIManager UID="guimanager"/>
				    <GUIGroup UID="main" Position="0 0" DefaultFocus="main.buy"/>
				    <GUITextWidget UID="main.buy" Position="0 0"/>
				    <GUIGroup UID="jukebox" Position="2000 0"/>
				  </Objects>
				</GameWorld>
				""");
			return (GUIManager)world.FindByUID("guimanager");
		}
	}
}
