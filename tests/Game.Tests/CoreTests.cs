/*
 * Checks that game data survives the game's own loading and saving code. An XML level goes through
 * the content manager into typed world objects, and a level with an attribute no reader takes must
 * fail to load. A text list feeds the LOC lookup, and statistic blocks written through
 * BinaryWriterAdapter must come back through BinaryReaderAdapter in the same order.
 * TestGame.Content registers the XML under a path, so the Load call that follows with that path
 * finds it.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Xunit;

namespace Game.Tests {
	/// <summary>Content pipeline, texts and savegame blocks, through the game's own readers and statistic code.</summary>
	[Collection("Game")]
	public class CoreTests {
		[Fact]
		public async Task WorldObjectsAreBuiltByTheProjectsReaders() {
			await TestGame.Enter();
			string level = GameContentManager.CombineLevelPath("test");
			// The elevator sets no TrailMode and the wall sets no CollisionEdges, so the asserts
			// for those two check the values the readers leave when the attribute is absent.
			var content = TestGame.Content(level, """
				<GameWorld Name="loc_test"><Objects>
				  <Elevator UID="lift" Position="10 20" WaitForPlayer="true">
				    <Trail><Trail Duration="2"><Keys><Vector2>0 0</Vector2><Vector2>0 -100</Vector2></Keys></Trail></Trail>
				  </Elevator>
				  <GenericObject UID="wall" Collidable="false" SupportWallslide="true"/>
				</Objects></GameWorld>
				""");
			var world = content.Load<GameWorld>(level);
			var objects = world.Objects;

			// Objects keep document order: index 0 is the Elevator and index 1 the GenericObject.
			var elevator = Assert.IsType<Elevator>(objects[0]);
			Assert.Equal("lift", (string)elevator.UID);
			Assert.Equal(new Vector2(10, 20), elevator.Position);
			Assert.True(elevator.WaitForPlayer);
			Assert.Equal(TrailMode.Looping, elevator.TrailMode);
			// The nested Trail element carries the two keys: "0 0" becomes Vector2.Zero and "0
			// -100" becomes (0, -100).
			Assert.Equal(new[] { Vector2.Zero, new Vector2(0, -100) }, elevator.Trail.Keys);
			var wall = Assert.IsType<GenericObject>(objects[1]);
			Assert.False(wall.Collidable);
			Assert.True(wall.SupportWallslide);
			Assert.Equal(CollisionEdge.AllSides, wall.CollisionEdges);
			// A second Load with the same path must return the same instance, so the content
			// manager caches the loaded world.
			Assert.Same(world, content.Load<GameWorld>(level));
		}

		[Fact]
		public async Task MemberNoReaderReadsIsAContentError() {
			await TestGame.Enter();
			string level = GameContentManager.CombineLevelPath("bad");
			var content = TestGame.Content(level, "<GameWorld><Objects><Elevator UID=\"lift\" Speed=\"3\"/></Objects></GameWorld>");
			// Speed is an attribute the Elevator reader does not read, so the load must fail
			// rather than ignore it, and the message must name both the member and the reader.
			var e = Assert.Throws<ContentLoadException>(() => content.Load<GameWorld>(level));
			Assert.Contains("'Speed' that ElevatorReader reads", e.Message);
		}

		[Fact]
		public async Task LocResolvesTextsOfTheTextAsset() {
			await TestGame.Enter();
			var content = TestGame.Content(GameContentManager.CombineTextPath("text"), """
				<List>
				  <Entry Id="loc_test_ok" EN="OK" DE="Gut"/>
				  <Entry Id="loc_test_back" EN="Back"/>
				</List>
				""");
			// The entries go into the shared LOC.Instance, so the language is set back to English
			// in finally for the other tests in the collection.
			LOC.Instance.Add(content.Load<List<LOC.Entry>>(GameContentManager.CombineTextPath("text")));
			try {
				LOC.Instance.Language = LOC.LanguageId.DE;
				Assert.Equal("Gut", LOC.Instance["loc_test_ok"]);
				// "loc_test_back" has no DE text, so it falls back to the EN text. An unknown id
				// comes back as the id itself.
				Assert.Equal("Back", LOC.Instance["loc_test_back"]);
				Assert.False(LOC.Instance.Exists("loc_test_missing"));
				Assert.Equal("loc_test_missing", LOC.Instance["loc_test_missing"]);
			} finally {
				LOC.Instance.Language = LOC.LanguageId.English;
			}
		}

		[Fact]
		public void SavegameBlocksReadBackSkippingAnUnknownBlock() {
			var rare = new GameStatistic.RareCollectableCollection();
			rare.Add("gem1");
			rare.Add("gem2");
			rare.Collect("gem2");
			var player = new GameStatistic.PlayerStatistic { JumpCount = 12, DeathCount = 3, MovementTotal = 1.5f };
			var stream = new MemoryStream();
			// The BinaryWriter leaves the stream open, so disposing the adapter keeps the
			// MemoryStream usable for the rewind and read below.
			using (var writer = new BinaryWriterAdapter(new BinaryWriter(stream, Encoding.UTF8, true))) {
				rare.Save(writer);
				writer.BeginBlock("FromANewerVersion", 1);
				writer.Write(42);
				writer.EndBlock();
				// a statistic of a newer version: a world, then data this version does not read
				writer.BeginBlock("GameStatistic", 8);
				new GameStatistic.WorldStatistic { UID = "level2" }.Save(writer);
				writer.Write(7);
				writer.EndBlock();
				player.Save(writer);
			}

			stream.Position = 0;
			var rare2 = new GameStatistic.RareCollectableCollection();
			// skipped starts with "stale" and then loads where the unknown FromANewerVersion block
			// stands. The later asserts expect that load to leave the block behind and leave the
			// collection emptied.
			var skipped = new GameStatistic.RareCollectableCollection();
			skipped.Add("stale");
			var player2 = new GameStatistic.PlayerStatistic();
			var world = new GameStatistic.WorldStatistic();
			using (var reader = new BinaryReaderAdapter(new BinaryReader(stream))) {
				rare2.Load(reader);
				skipped.Load(reader);
				int version = 0;
				// BeginBlock fills version through ref, here with the 8 written above.
				Assert.True(reader.BeginBlock("GameStatistic", ref version));
				world.Load(reader);
				// EndBlock after reading only the world skips the trailing 7 that this reader
				// never reads, so player2.Load starts at the player block.
				reader.EndBlock();
				player2.Load(reader);
			}
			Assert.Equal("level2", world.UID.ToString());
			Assert.True(rare2.IsCollected("gem2"));
			Assert.False(rare2.IsCollected("gem1"));
			// The sum is 0 only when both terms are 0: nothing is collected and the first Add
			// finds "stale" gone.
			Assert.Equal(0, skipped.CollectedCount + skipped.Add("other"));
			Assert.Equal((12, 3, 1.5f), (player2.JumpCount, player2.DeathCount, player2.MovementTotal));
		}
	}
}
