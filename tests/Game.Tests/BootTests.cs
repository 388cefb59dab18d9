/*
 * Two tests start the shared game through its loader and poll it once per run step until a
 * condition holds, recording what appears on the way. One checks that the active state goes from
 * loader to menu and that the title group shows its active start prompt. The other checks that the
 * loading screen shows one of the localized loading hints.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>The program as its users start it: Game1 boots through the loader to the title screen of the menu world.</summary>
	[Collection("Game")]
	public class BootTests
	{
		[Fact]
		public async Task BootGoesThroughTheLoaderToTheTitleScreen()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			// the switch Game1.Initialize makes with no level on the command line, made again whatever ran before
			game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Boot, FileName = "menu" }, null, null, null);
			var states = new List<string>();
			GUIGroup title = null;
			TestGame.Run(() =>
			{
				string state = game.ActiveStateName;
				// A state is added only when it differs from the last entry, so many loader frames
				// followed by menu frames give ["loader", "menu"].
				if (states.Count == 0 || states[states.Count - 1] != state) states.Add(state);
				var manager = game.Menu.IsLoaded ? TestGame.Field<GUIManager>(game.Menu, "_manager") : null;
				// The title counts only once it is the active group with visibility of at least 1.
				if (manager?.ActiveGroup != null && manager.ActiveGroup.UID == "title" && manager.ActiveGroup.Visibility >= 1)
					title = manager.ActiveGroup;
				return title != null;
			});

			Assert.Equal(new[] { "loader", "menu" }, states);
			Assert.NotNull(title);
			var start = (GUITextWidget)title.Manager.GetWidget("title.start");
			Assert.Same(title, start.Group);
			Assert.True(start.Active);
			Assert.Equal("Press Enter or Space (Start / A)", LOC.Instance[start.Text]);
		}

		[Fact]
		public async Task LoadingScreenShowsALoadingHintThenTheMenu()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Menu, FileName = "menu" }, null, null, null);
			string hint = null;
			TestGame.Run(() =>
			{
				if (game.ActiveStateName == "loader")
				{
					var manager = TestGame.Field<GUIManager>(TestGame.Field<Loader>(game, "_loader"), "_manager");
					// The ?? keeps the first hint read, so later loader frames cannot replace it.
					hint = hint ?? (manager.GetWidget("hint.text") as GUITextWidget)?.ComposedText;
				}
				return game.ActiveStateName == "menu";
			});

			// Hint ids 0 to 99 that exist in the localization table are the allowed texts.
			var hints = Enumerable.Range(0, 100).Select(i => "loc_loading_hint" + i).Where(id => LOC.Instance.Exists(id));
			Assert.Contains(hint, hints.Select(id => LOC.Instance[id]));
			Assert.Equal("menu", (string)game.ActiveStateName);
		}
	}
}
