using System;
using System.IO;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using DalriNo;
using EasyStorage;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>The menu jobs as a player reaches them: Game1's own menu world, driven by keys through the virtual pad.</summary>
	[Collection("Game")]
	public class MenuTests
	{
		static Game1 Game { get { return TestGame.Game; } }
		static GameStatistic Stats { get { return Game.GameStatistic; } }
		static GUIManager Manager { get { return TestGame.Field<GUIManager>(Game.Menu, "_manager"); } }
		static GUIWidget Widget(string uid) { return Manager.GetWidget(uid); }
		static string Focus { get { return TestGame.Field<GUIWidget>(Manager.ActiveGroup, "_focusedWidget").UID; } }

		/// <summary>What a text widget shows.</summary>
		static string Text(string uid)
		{
			var w = Manager.GetWidget<GUITextWidget>(uid);
			// Widgets without composed text show their Text as a localization key, so the key is
			// looked up to compare against what the player sees.
			return string.IsNullOrEmpty(w.ComposedText) ? LOC.Instance[w.Text] : w.ComposedText;
		}

		static string Row(int n)
		{
			return string.Join(" ", Text("leaderboard.rank" + n), Text("leaderboard.name" + n), Text("leaderboard.time" + n), Text("leaderboard.difficulty" + n));
		}

		static bool Shown(string group)
		{
			// A menu group counts as shown only once its fade-in is complete (Visibility reaches
			// 1); a half-faded group would still swallow or misroute keys.
			if (Game.ActiveStateName != "menu" || !Game.Menu.IsLoaded) return false;
			GUIGroup g = Manager.ActiveGroup;
			return g != null && g.UID == group && g.Visibility >= 1;
		}

		/// <summary>Runs game frames, giving the savegame's and loader's threads time, until the group is fully shown.</summary>
		static bool Wait(string group)
		{
			// The 4 ms sleep per frame lets the savegame and loader threads progress between
			// frames; 1500 frames is the limit before giving up.
			return TestGame.Run(() => { Thread.Sleep(4); return Shown(group); }, 1500);
		}

		/// <summary>Runs game frames until the level runs (after its loader).</summary>
		static bool InLevel(string uid)
		{
			var states = TestGame.Field<GameStateHandler>(Game, "_stateHandler");
			// All four must hold together: state and load alone are true before the state
			// handler's transition ends, and the world UID tells the intended level from another.
			return TestGame.Run(() => Game.ActiveStateName == "ingame" && Game.Ingame.IsLoaded && !states.IsTransitioning
				&& Stats.WorldInfo.UID == uid, 1500);
		}

		/// <summary>Presses and releases a key, a few frames each.</summary>
		static void Press(Keys key, Action frame = null)
		{
			TestGame.Key(key, true);
			// The frame callback runs on each of the 3 frames the key is held and the 3 it is
			// released, so it can watch for something visible only briefly.
			TestGame.Run(() => { frame?.Invoke(); return false; }, 3);
			TestGame.Key(key, false);
			TestGame.Run(() => { frame?.Invoke(); return false; }, 3);
		}

		static void Press(Keys key, int times)
		{
			for (int i = 0; i < times; i++) Press(key);
		}

		static void Go(Keys key, string group)
		{
			Press(key);
			Assert.True(Wait(group), group + " is not shown");
		}

		/// <summary>The title screen with nobody signed in and a new save folder: the menu activated again when it runs,
		/// else booted as Game1.Initialize boots it.</summary>
		static void Title()
		{
			LogicalPlayerHandler.Instance.Reset();
			SaveDevice.Folder = TestGame.Root();
			// Only a loaded menu that is not mid-transition can be activated again in place; any
			// other state boots through the loader, as at startup.
			if (Game.ActiveStateName == "menu" && Game.Menu.IsLoaded && !TestGame.Field<GameStateHandler>(Game, "_stateHandler").IsTransitioning)
				Game.Switch("menu", null, null, null, null);
			else
				Game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Boot, FileName = "menu" }, null, null, null);
			Assert.True(Wait("title"));
		}

		/// <summary>Start on the title, without the savegame (-NoSavegame): straight to the main menu.</summary>
		static void SignIn()
		{
			// The flag is cleared in finally so a failed Go does not leave later tests skipping
			// the savegame.
			Commandline.SetParam("-NoSavegame", true);
			try
			{
				Go(Keys.Enter, "main");
			}
			finally
			{
				Commandline.SetParam("-NoSavegame", false);
			}
		}

		static void ToMain()
		{
			Title();
			SignIn();
		}

		static void Options()
		{
			Press(Keys.Down, 4);
			Go(Keys.Space, "options");
		}

		/// <summary>The default settings, applied (as after a new savegame).</summary>
		static void Defaults()
		{
			new GameStatistic.Configuration { Language = LOC.LanguageId.EN }.Apply(Game);
		}

		/// <summary>J07, J10, J12, J35: Start signs in and makes the savegame; the trial's notice, the first boot's safe area, the revision.</summary>
		[Fact]
		public async Task StartSignsInMakesTheSavegameAndTheFirstBootAsksForTheSafeArea()
		{
			await TestGame.Enter();
			Title();
			GameStatistic signedOut = Stats;
			Go(Keys.Enter, "savegameinit");
			Assert.True(LogicalPlayerHandler.Instance.HasActivePlayer);
			// Signing in swaps in a new GameStatistic, so references taken before sign-in point at
			// the signed-out one.
			Assert.NotSame(signedOut, Stats);
			// the trial's notice once the new savegame is written; the menu music starts
			Assert.True(Wait("savegametrial"));
			Assert.Single(Directory.GetFiles(SaveDevice.Folder, "savegame.dat", SearchOption.AllDirectories));
			Assert.EndsWith("Menu", MusicPlayer.Instance.ActiveSong.Name);

			Go(Keys.Space, "safearea");
			Assert.Equal("safearea.row", Focus);
			Press(Keys.Left, 2);
			// Each arrow press moves the safe area by 1, so two Left presses give 98; the setting
			// and the Painter change together.
			Assert.Equal(98, Stats.Config.SafeAreaValue);
			Assert.Equal(98, Painter.SafeAreaValue);
			Assert.Equal("< 98 % >", Text("safearea.adjust"));
			Press(Keys.Down);
			Go(Keys.Space, "main");
			Assert.False(Stats.Config.FirstBoot);

			string revision = Game.WorkingCopyInfo.Revision.ToString();
			Assert.Equal(" >>> PLAYTEST VERSION - Revision " + revision, Text("main.version"));
			Assert.False(Widget("main.version").Enabled);
			Assert.EndsWith(" - Rev " + revision, Game.Window.Title);
			// Restores the default configuration so later tests on the shared game start from it.
			Defaults();
		}

		/// <summary>J13, J08: main.back, and a profile that signs out in the menu, end on the title with the player gone.</summary>
		[Fact]
		public async Task BackToTheTitleAndASignedOutProfileBothEndOnTheTitle()
		{
			await TestGame.Enter();
			ToMain();
			Press(Keys.Up, 2);
			Assert.Equal("main.back", Focus);
			Go(Keys.Space, "title");
			Assert.False(LogicalPlayerHandler.Instance.HasActivePlayer);
			Assert.False(Savegame.Instance.Enabled);
			Assert.Null(MusicPlayer.Instance.ActiveSong);

			// signed in again, the player's profile goes: the player's pad has none any more
			SignIn();
			LogicalPlayerHandler.Instance.SetActivePlayer(PlayerIndex.Two);
			int boxFrames = 0;
			// The Guide's message box about the lost profile is counted by frame: it must be
			// visible on exactly one frame before the title returns.
			Assert.True(TestGame.Run(() => { if (Guide.IsVisible) boxFrames++; return Shown("title"); }));
			Assert.Equal(1, boxFrames);
			Assert.False(LogicalPlayerHandler.Instance.HasActivePlayer);
			Assert.False(Savegame.Instance.Enabled);
			Assert.Empty(Stats.Worlds);
		}

		/// <summary>J11, J33: focus links, target groups, $(back), B, the key help; recommend opens the Guide's composer.</summary>
		[Fact]
		public async Task ArrowsMoveTheFocusPushOpensTheTargetGroupAndBackReturns()
		{
			await TestGame.Enter();
			ToMain();
			Press(Keys.Down);
			Assert.Equal("main.level", Focus);
			Press(Keys.Up, 2);
			Assert.Equal("main.exit", Focus);
			Go(Keys.Space, "returntoarcade");
			Assert.Equal("returntoarcade.no", Focus);
			Go(Keys.Space, "main");
			Assert.Equal("main.exit", Focus);

			// recommend opens the Guide's message composer
			Press(Keys.Up, 3);
			Assert.Equal("main.recommend", Focus);
			int guideFrames = 0;
			Press(Keys.Space, () => { if (Guide.IsVisible) guideFrames++; });
			Assert.Equal(1, guideFrames);

			// the key help shows what the group offers
			Assert.True(Widget("keyhelp.ok").Enabled);
			Assert.False(Widget("keyhelp.back").Enabled);
			Press(Keys.Up);
			Go(Keys.Space, "options");
			Assert.True(Widget("keyhelp.back").Enabled);
			Go(Keys.Back, "main");
			Go(Keys.Space, "options");
			// Popping the group directly must return to main just as the Back key does.
			Assert.True(Manager.PopGroup());
			Assert.True(Wait("main"));
			// the main menu has no way back
			Press(Keys.Back);
			// 30 frames give any transition time to start; main must still be shown afterwards.
			TestGame.Run(() => false, 30);
			Assert.True(Shown("main"));
		}

		/// <summary>J25, J26: how-to-play pages alternate through the texts and go back until the options; the credits scroll and wrap.</summary>
		[Fact]
		public async Task HowToPlayTurnsItsPagesAndTheCreditsScrollUpAndWrapAround()
		{
			await TestGame.Enter();
			ToMain();
			Options();
			Go(Keys.Space, "howtoplay.page1");
			Assert.Equal(LOC.Instance["loc_howtoplay_page0"], Text("howtoplay.page1.text"));
			Assert.False(Widget("howtoplay.page1.prev").Enabled);
			Go(Keys.Space, "howtoplay.page2");
			Assert.Equal(LOC.Instance["loc_howtoplay_page1"], Text("howtoplay.page2.text"));
			Assert.True(Widget("howtoplay.page2.prev").Enabled);
			Go(Keys.Space, "howtoplay.page1");
			Go(Keys.Space, "howtoplay.page2");
			// Pages alternate between the two groups while the text advances, so page2 now holds
			// the fourth text and has no next.
			Assert.Equal(LOC.Instance["loc_howtoplay_page3"], Text("howtoplay.page2.text"));
			Assert.False(Widget("howtoplay.page2.next").Enabled);
			Press(Keys.Left);
			Go(Keys.Space, "howtoplay.page1");
			Assert.Equal(LOC.Instance["loc_howtoplay_page2"], Text("howtoplay.page1.text"));
			Go(Keys.Back, "options");

			Press(Keys.Up);
			Go(Keys.Space, "credits");
			GUIWidget credits = Widget("credits.text");
			float y = credits.Position.Y;
			TestGame.Run(() => false, 60);
			// Over 60 frames the credits move up about 50 pixels; the range allows 1 pixel either
			// way.
			Assert.InRange(credits.Position.Y, y - 51, y - 49);
			y = credits.Position.Y;
			// A later rise in Y means the text has wrapped back to its start.
			Assert.True(TestGame.Run(() => credits.Position.Y > y, 1300));
			Go(Keys.Back, "options");
		}

		/// <summary>J18-J24: each settings row steps its value widget and the configuration is applied.</summary>
		[Fact]
		public async Task EachSettingsRowStepsItsValueWithTheArrowsAndAppliesIt()
		{
			await TestGame.Enter();
			ToMain();
			Options();
			Press(Keys.Down);
			Go(Keys.Space, "settings");
			Assert.Equal("settings.soundvolume", Focus);
			AudioEngine audio = ((IAudioEngineService)Game.Services.GetService(typeof(IAudioEngineService))).AudioEngine;
			// Reads the category's private volume, so the check covers what reached the audio
			// engine and not only the configuration.
			Func<string, float> volume = name => TestGame.Field<float[]>(audio.GetCategory(name), "_volume")[0];
			GameStatistic.Configuration config = Stats.Config;
			try
			{
				Press(Keys.Left);
				// Volume rows step by 10: one Left gives 90, which the categories receive as 0.9.
				Assert.Equal(90, config.SoundVolume);
				Assert.Equal(0.9f, volume("Default"), 3);
				Assert.Equal(0.9f, volume("Menu"), 3);
				Assert.Equal("Sound volume: 90 %", Text("settings.soundvolume.value"));

				Press(Keys.Down);
				Press(Keys.Left, 2);
				Assert.Equal(80, config.MusicVolume);
				Assert.Equal(0.8f, volume("Music"), 3);
				Assert.Equal(0.8f, MusicPlayer.Instance.MaxMusicVolume, 3);

				Press(Keys.Down);
				// Focusing the vibration row alone already has one vibration running.
				Assert.Equal(1, Manager.World.Vibrations.ActiveCount);
				Press(Keys.Left);
				Assert.Equal(0.9f, VibrationManager.Instance.Intensity, 3);

				Press(Keys.Down);
				Press(Keys.Right);
				Assert.Equal(LOC.LanguageId.DE, LOC.Instance.Language);
				Assert.Equal("Sprache: Deutsch", Text("settings.language.value"));

				Press(Keys.Down);
				Press(Keys.Left);
				Assert.Equal(99, Painter.SafeAreaValue);

				Press(Keys.Down);
				Press(Keys.Right);
				// One Right raises the brightness by 0.05.
				Assert.Equal(1.05f, Painter.Brightness, 3);

				Press(Keys.Down);
				Press(Keys.Left);
				Assert.False(config.ShowGhost);
				Assert.Equal("Geist: aus", Text("settings.ghost.value"));
				// the focus goes round to the first row
				Press(Keys.Down);
				Assert.Equal("settings.soundvolume", Focus);
				Go(Keys.Back, "options");
			}
			finally
			{
				// Runs in finally so a failed step cannot leave German or changed volumes for
				// later tests.
				Defaults();
			}
		}

		/// <summary>J21: Deutsch chosen in the settings shows the settings at once, and the main menu, in German.</summary>
		[Fact]
		public async Task DeutschChosenInTheSettingsShowsTheSettingsAndTheMainMenuInGerman()
		{
			await TestGame.Enter();
			ToMain();
			Options();
			Press(Keys.Down);
			Go(Keys.Space, "settings");
			try
			{
				Press(Keys.Down, 3);
				Press(Keys.Right);
				Assert.Equal("Sprache: Deutsch", Text("settings.language.value"));
				Assert.Equal("Einstellungen", Text("settings.title"));
				Assert.StartsWith("Musiklautstärke: ", Text("settings.musicvolume.value"));
				Go(Keys.Back, "options");
				Go(Keys.Back, "main");
				Assert.Equal("Geschichte", Text("main.story"));
				Assert.Equal("Optionen", Text("main.options"));
			}
			finally
			{
				Defaults();
			}
		}

		/// <summary>J15, J14, J08: continue starts the story's level, a confirmed new story the first; a sign-out in a level ends on the title.</summary>
		[Fact]
		public async Task ContinueStartsTheLevelTheStoryReachedAndNewStoryAsksFirstThenStartsTheFirstLevel()
		{
			await TestGame.Enter();
			ToMain();
			Go(Keys.Space, "story");
			Assert.False(Widget("story.continue").Enabled);
			Assert.Equal("story.newgame", Focus);
			Go(Keys.Back, "main");

			// the story's first level completed (as its exit completes it)
			Stats.StoryProgress.NewStory();
			Stats.Begin(Game.GameWorldInfoCollection[0]);
			Stats.Complete();
			Go(Keys.Space, "story");
			Assert.Equal("story.continue", Focus);
			// One of the three levels completed shows as 33 %.
			Assert.Equal("33 %", Text("story.progress.value"));
			Assert.Equal("Up and Away", Text("story.levelname.value"));
			Go(Keys.Space, "continuestory");
			Press(Keys.Up);
			Press(Keys.Space);
			Assert.True(InLevel("level2"));
			Assert.Equal(GameMode.Story, Stats.GameMode);
			Assert.Equal(GameDifficulty.Easy, Stats.GameDifficulty);

			// quit to the menu: a new story, asked for since one is on, starts the first level
			Game.Ingame.QuitToMenu();
			Assert.True(Wait("main"));
			Go(Keys.Space, "story");
			Press(Keys.Down);
			// The confirm group opens on its no button, so the first Space returns to story; the
			// second time Up moves to yes.
			Go(Keys.Space, "newstoryconfirm");
			Go(Keys.Space, "story");
			Press(Keys.Down);
			Go(Keys.Space, "newstoryconfirm");
			Press(Keys.Up);
			Go(Keys.Space, "newstory");
			Assert.Equal("newstory.normal", Focus);
			Press(Keys.Down);
			// Down from normal selects hard, which the level must start with.
			Press(Keys.Space);
			Assert.True(InLevel("level1"));
			Assert.Equal(GameDifficulty.Hard, Stats.GameDifficulty);
			Assert.Equal(0, Stats.StoryProgress.LevelNr);

			// the profile signs out in the level: back to the title
			LogicalPlayerHandler.Instance.SetActivePlayer(PlayerIndex.Two);
			Assert.True(Wait("title"));
		}

		/// <summary>J16, J28, J17: level pages, locked levels, the cheat code through the Guide's keyboard, free play at a difficulty.</summary>
		[Fact]
		public async Task LevelSelectKeepsLockedLevelsClosedUntilTheCheatCodeAndStartsTheChosenOneInFreePlay()
		{
			await TestGame.Enter();
			ToMain();
			try
			{
				Press(Keys.Down);
				Go(Keys.Space, "level1");
				Assert.Equal("First Steps", Text("level1.name"));
				Assert.Equal("level1_screenshot", Manager.GetWidget<GUIImageWidget>("level1.screenshot").ComposedFrameName.ToString());
				Assert.Equal("0 / 1", Text("level1.collectables.value"));
				Assert.Equal("0 %", Text("level1.progress.value"));
				Assert.False(Widget("level1.locked").Enabled);
				Assert.False(Widget("level1.prev").Enabled);
				Assert.False(Widget("level1.medal").Enabled);
				// a locked level does not open
				Press(Keys.Space);
				TestGame.Run(() => false, 30);
				Assert.True(Shown("level1"));
				Press(Keys.Right);
				Go(Keys.Space, "level2");
				Assert.Equal("Up and Away", Text("level2.name"));
				Press(Keys.Right);
				// Level pages alternate between the level1 and level2 groups, so the third level
				// shows in level1 and has no next.
				Go(Keys.Space, "level1");
				Assert.Equal("Last Leap", Text("level1.name"));
				Assert.False(Widget("level1.next").Enabled);
				Go(Keys.Back, "main");

				// the cheat code, typed into the Guide's keyboard
				Press(Keys.Down, 3);
				Go(Keys.Space, "options");
				Press(Keys.Down, 2);
				Press(Keys.Space);
				Assert.True(Guide.IsVisible);
				// The code typed here sets -UnlockLevel, which the finally clears again.
				TestGame.Type("abiupewv");
				Press(Keys.Enter);
				Assert.False(Guide.IsVisible);
				Assert.True(Commandline.GetBool("-UnlockLevel", false));
				Go(Keys.Back, "main");

				Press(Keys.Up, 3);
				Go(Keys.Space, "level1");
				Assert.True(Widget("level1.locked").Enabled);
				Go(Keys.Space, "difficulty");
				Assert.Equal("under 0:25.00", Text("difficulty.medal.gold.value"));
				Assert.Equal("--:--", Text("difficulty.besttime.value"));
				Assert.Equal("difficulty.normal", Focus);
				Press(Keys.Down);
				Press(Keys.Space);
				Assert.True(InLevel("level1"));
				Assert.Equal(GameMode.Freeplay, Stats.GameMode);
				Assert.Equal(GameDifficulty.Hard, Stats.GameDifficulty);
			}
			finally
			{
				Commandline.SetParam("-UnlockLevel", false);
			}
			// Returns from the running level to the title for the next test.
			Title();
		}

		/// <summary>J35, J29, J30: the trial's leaderboard screen closes once bought; ranks, own row, level and filter; the statistic.</summary>
		[Fact]
		public async Task LeaderboardListsTheRanksWithTheOwnRowHighlightedAndItsStatistic()
		{
			await TestGame.Enter();
			ToMain();
			try
			{
				Press(Keys.Down, 3);
				Go(Keys.Space, "leaderboardtrial");
				// bought: the trial's screen closes itself
				Guide.SimulateTrialMode = false;
				Assert.True(Wait("main"));

				// someone's gold run on hard, and the player's own run on normal, completed as the level's exit does
				var gold = new TopScoreEntry("far away", 20000, GameDifficulty.Hard) { PlayedHard = true, CompletedHard = true, GoldMedal = true };
				Stats.Leaderboards.addEntry(0, gold, null);
				Stats.Begin(Game.GameWorldInfoCollection[0]);
				// 42 s of game time, shown as 0:42.00 in the board.
				Stats.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(42)));
				Stats.Complete();

				Go(Keys.Space, "leaderboard");
				Assert.Equal("First Steps: everyone (2 entries)", Text("leaderboard.level"));
				Assert.Equal("1 far away 0:20.00 Hard", Row(1));
				Assert.Equal("2 " + GuideProxy.Instance.GetGamertag(PlayerIndex.One) + " 0:42.00 Normal", Row(2));
				Assert.Equal("leaderboard_enabled", Manager.GetWidget<GUITextWidget>("leaderboard.name1").EnableStyle.ToString());
				Assert.Equal("leaderboard_highlight", Manager.GetWidget<GUITextWidget>("leaderboard.name2").EnableStyle.ToString());
				Assert.False(Widget("leaderboard.empty").Enabled);
				Assert.False(Widget("leaderboard.stats").Enabled);

				// the next level's board is empty
				Press(Keys.Space);
				Assert.Equal("Up and Away: everyone (0 entries)", Text("leaderboard.level"));
				Assert.True(Widget("leaderboard.empty").Enabled);
				Press(Keys.Left);
				Press(Keys.Space);
				// the filter goes easy, then normal: the player's own run
				Press(Keys.Down);
				// The filter starts at everyone; two Spaces step it to easy, then normal, leaving
				// only the player's own run.
				Press(Keys.Right, 2);
				Assert.Equal("leaderboard.difficulty", Focus);
				Press(Keys.Space, 2);
				Assert.Equal("First Steps: everyone (1 entries)", Text("leaderboard.level"));
				Assert.Equal("0:42.00", Text("leaderboard.time1"));

				// the statistic, once the cheat code made it available
				GUIScreenLeaderboardStatistic.Available = true;
				// One frame lets the screen pick up the changed Available flag.
				TestGame.Run(() => false, 1);
				Assert.True(Widget("leaderboard.stats").Enabled);
				Press(Keys.Right);
				Assert.Equal("leaderboard.stats", Focus);
				Go(Keys.Space, "leaderboardstats");
				Assert.Equal("First Steps (2)", Text("leaderboardstats.level"));
				// One of the board's two entries completed hard: 50 % (1).
				Assert.Equal("50% (1)", Text("leaderboardstats.hard.completed"));
				Assert.Equal("0:42.00", Text("leaderboardstats.normal.besttime"));
				Assert.Equal("0:20.00", Text("leaderboardstats.hard.besttime"));
				Assert.Equal("50% (1)", Text("leaderboardstats.medal.gold"));
				Assert.Equal("50% (1)", Text("leaderboardstats.medal.bronze"));
				Go(Keys.Back, "leaderboard");
				Go(Keys.Back, "main");
			}
			finally
			{
				Guide.SimulateTrialMode = true;
				GUIScreenLeaderboardStatistic.Available = false;
			}
		}

		/// <summary>J32, J31: awards unlocked by a run are announced 7 s each and listed with their description and totals.</summary>
		[Fact]
		public async Task AMedalRunUnlocksAwardsThatAreAnnouncedInTurnAndListed()
		{
			await TestGame.Enter();
			ToMain();
			// a gold run of the first level, completed as the level's exit does
			Stats.Begin(Game.GameWorldInfoCollection[0]);
			// 20 s is under the 25 s gold limit shown on the difficulty screen, so the run earns
			// the medal.
			Stats.Update(new GameTime(TimeSpan.Zero, TimeSpan.FromSeconds(20)));
			Stats.Complete();
			var notificator = TestGame.Field<AwardNotificatorComponent>(Game, "_awardComponent");
			Func<string> announced = () => TestGame.Field<Award>(notificator, "_activeAward")?.Id.ToString();
			TestGame.Run(() => false, 1);
			Assert.Equal("award_medal", announced());
			Assert.Equal("Award unlocked! +10", TestGame.Field<StringBuilder>(notificator, "_stringBuilder").ToString());
			// The second award follows once the first's announcement ends; 500 frames allow for
			// its 7 s.
			Assert.True(TestGame.Run(() => announced() == "award_half_way_through", 500));

			Press(Keys.Down, 2);
			Go(Keys.Space, "awards");
			Assert.Equal("Medal winner", Text("awards.award1"));
			Assert.Equal("Adventure completed", Text("awards.award6"));
			Assert.True(Widget("awards.done1").Enabled);
			Assert.False(Widget("awards.done2").Enabled);
			Assert.True(Widget("awards.done5").Enabled);
			Assert.Equal("Awards: 2 of 6", Text("awards.count.value"));
			Assert.Equal("Points: 20 of 140", Text("awards.score.value"));
			Press(Keys.Down);
			Assert.Equal("Bad weeds grow tall (20 points): Finish a level after the first without dying.", Text("awards.text"));
			Go(Keys.Back, "main");
		}

		/// <summary>J06, J35: exit in the trial offers the full game (closed once bought), then stops the music, fades out and exits.</summary>
		[Fact]
		public async Task ExitOffersTheFullGameInTheTrialThenFadesOutAndExits()
		{
			await TestGame.Enter();
			ToMain();
			// The private exit flag shows Exit was requested without the shared game actually
			// stopping.
			FieldInfo shouldExit = typeof(Microsoft.Xna.Framework.Game).GetField("_shouldExit", BindingFlags.NonPublic | BindingFlags.Instance);
			try
			{
				Press(Keys.Up);
				Go(Keys.Space, "returntoarcade");
				Press(Keys.Up);
				Go(Keys.Space, "upsell");
				// bought: the upsell closes itself
				Guide.SimulateTrialMode = false;
				Assert.True(Wait("main"));
				// Trial mode is set again so the upsell opens once more on the next exit.
				Guide.SimulateTrialMode = true;

				Go(Keys.Space, "returntoarcade");
				Press(Keys.Up);
				Go(Keys.Space, "upsell");
				Press(Keys.Down);
				Assert.Equal("upsell.ok", Focus);
				Press(Keys.Space);
				Assert.Null(MusicPlayer.Instance.ActiveSong);
				Assert.True(TestGame.Run(() => Game.ActiveStateName == "null" && (bool)shouldExit.GetValue(Game)));
			}
			finally
			{
				Guide.SimulateTrialMode = true;
				// Both private flags are reset so the shared game keeps updating and drawing for
				// later tests.
				shouldExit.SetValue(Game, false);
				typeof(Microsoft.Xna.Framework.Game).GetField("_suppressDraw", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(Game, false);
			}
			Title();
		}

		/// <summary>J27: the jukebox of the menu plays the song chosen, shows it, and leaving brings the menu's music back.</summary>
		[Fact]
		public async Task JukeboxPlaysTheChosenSongAndLeavingItBringsTheMenuMusicBack()
		{
			await TestGame.Enter();
			ToMain();
			Options();
			Press(Keys.Up, 2);
			Go(Keys.Space, "jukebox");
			Assert.Equal("Caves", Text("jukebox.song3"));
			Press(Keys.Down, 2);
			Press(Keys.Space);
			Assert.True(TestGame.Run(() =>
			{
				// The sleep gives the music player time to switch songs before the next frame.
				Thread.Sleep(4);
				return MusicPlayer.Instance.ActiveSong.Name.EndsWith("Caves") && Text("jukebox.playing").StartsWith("Now playing: Caves (0:");
			}, 1500));
			Go(Keys.Back, "options");
			Assert.EndsWith("Menu", MusicPlayer.Instance.ActiveSong.Name);
		}
	}
}
