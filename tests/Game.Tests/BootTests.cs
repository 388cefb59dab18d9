using System.Reflection;
using Protein;
using Xunit;

namespace Game.Tests
{
	/// <summary>The program as its users start it: Game1 boots through the loader to the title screen of the menu world.</summary>
	[Collection("Game")]
	public class BootTests
	{
		[Fact]
		public void BootGoesThroughTheLoaderToTheTitleScreen()
		{
			Commandline.Parse(new[] { "-NoMTL", "true" });
			// Frames are run one by one (RunOneFrame) rather than by Run(): MonoGame's Run loop deletes the GL contexts that
			// games disposed earlier in this process queued, after their SDL session ended, which crashes the process.
			// For the same reason this game is not disposed.
			var game = new Game1();
			try
			{
				var states = new System.Collections.Generic.List<string>();
				GUIGroup title = null;
				for (int frame = 0; frame < 600 && title == null; frame++)
				{
					game.RunOneFrame();
					string state = game.ActiveStateName;
					if (states.Count == 0 || states[states.Count - 1] != state) states.Add(state);
					var manager = game.Menu.IsLoaded
						? (GUIManager)typeof(Menu).GetField("_manager", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(game.Menu)
						: null;
					if (manager?.ActiveGroup != null && manager.ActiveGroup.UID == "title" && manager.ActiveGroup.Visibility >= 1)
						title = manager.ActiveGroup;
				}

				Assert.Equal(new[] { "loader", "menu" }, states);
				Assert.NotNull(title);
				var start = (GUITextWidget)title.Manager.GetWidget("title.start");
				Assert.Same(title, start.Group);
				Assert.True(start.Active);
				Assert.Equal("Press Enter or Space (Start / A)", LOC.Instance[start.Text]);
			}
			finally
			{
				Commandline.SetParam("-NoMTL", false);
			}
		}
	}
}
