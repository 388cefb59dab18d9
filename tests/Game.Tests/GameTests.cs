/*
 * Covers the DalriNo leaderboard container and a set of the game's own objects. For
 * TopScoreListContainer, it checks ranking by time, filters, per-level capacity and a stream save
 * and load. It also covers two OnlineDataSyncManager instances moving an entry over a network
 * session, a stop that waits for a sync round, the invisible-object replacers, a bonus brick's
 * bouncing collectable, and the loader path from level 1 to level 2. LeaderboardTests needs no
 * running game. The async GameTests cases await TestGame.Enter first and reach private fields
 * through TestGame.Field or reflection, so they depend on those member names.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading.Tasks;
using DalriNo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Net;
using Protein;
using Xunit;

namespace Game.Tests
{
	public class LeaderboardTests
	{
		/// <summary>
		/// Returns one level's entries. GetList's return value comes out as page, and the tests
		/// expect -1 when the filter leaves nothing.
		/// </summary>
		static List<TopScoreEntry> List(TopScoreListContainer c, int level, TopScoreFilter filter, out int page)
		{
			var list = new List<TopScoreEntry>();
			page = c.GetList(level, null, false, filter, list);
			return list;
		}

		[Fact]
		public void RanksLowerTimeFirstFiltersByDifficultyAndSurvivesSaveLoad()
		{
			TopScoreEntry.FunctionalTest();

			// The second argument is the per-level capacity, as the later test with capacity 2
			// shows. Levels 0 and 1 are used here.
			var c = new TopScoreListContainer(2, 500);
			c.addEntry(1, new TopScoreEntry("slow", 90000, GameDifficulty.Normal), null);
			c.addEntry(1, new TopScoreEntry("fast", 30000, GameDifficulty.Hard), null);
			c.addEntry(1, new TopScoreEntry("mid", 60000, GameDifficulty.Normal), null);
			// The gamertag match ignores case. Since 95000 is worse than 90000, "slow" keeps
			// 90000, as the assert on all[2] checks.
			c.addEntry(1, new TopScoreEntry("SLOW", 95000, GameDifficulty.Easy), null); // same gamer, worse run: kept out
			c.addEntry(0, new TopScoreEntry("other", 1000, GameDifficulty.Normal), null);

			var stream = new MemoryStream();
			c.save(stream);
			stream.Position = 0;
			// The lists below are read from the container rebuilt from the saved stream, so they
			// check what survives save and load.
			var loaded = new TopScoreListContainer(stream);

			int page;
			var all = List(loaded, 1, TopScoreFilter.None, out page);
			// A lower time ranks first: 30000, 60000 and 90000 give ranks 1, 2 and 3. The level 0
			// entry never shows in level 1.
			Assert.Equal(new[] { "fast", "mid", "slow" }, all.ConvertAll(e => e.Gamertag.ToString()));
			Assert.Equal(new[] { 1, 2, 3 }, all.ConvertAll(e => e.RankAtLastPageFill));
			Assert.Equal(90000u, all[2].CompletionTime);

			var normal = List(loaded, 1, TopScoreFilter.DifficultyNormal, out page);
			// The Normal filter keeps "mid" and "slow" and drops "fast", which is Hard.
			Assert.Equal(new[] { "mid", "slow" }, normal.ConvertAll(e => e.Gamertag.ToString()));
			// The only Easy run was the rejected "SLOW" one, so the list is empty and page is -1.
			Assert.Empty(List(loaded, 1, TopScoreFilter.DifficultyEasy, out page));
			Assert.Equal(-1, page);
		}

		[Fact]
		public void CancelledRunAddsStatisticALaterRunItsTimeAndCapacityDropsTheWorst()
		{
			var c = new TopScoreListContainer(1, 2);
			// A cancelled run carries uint.MaxValue as its time. UpdateStatistic records its
			// flags, but that time must not become the ranked time.
			var cancelled = new TopScoreEntry("quitter", uint.MaxValue, GameDifficulty.Hard) { PlayedHard = true };
			c.UpdateStatistic(0, cancelled);
			c.addEntry(0, new TopScoreEntry("a", 5000, GameDifficulty.Normal) { CompletedNormal = true }, null);
			// The quitter's later 7000 run becomes its time, while PlayedHard from the cancelled
			// run is kept.
			c.addEntry(0, new TopScoreEntry("quitter", 7000, GameDifficulty.Easy), null);
			// With capacity 2, the 9000 run is the worst of the three and is dropped.
			c.addEntry(0, new TopScoreEntry("late", 9000, GameDifficulty.Easy), null); // past the capacity of 2

			int page;
			var all = List(c, 0, TopScoreFilter.None, out page);
			Assert.Equal(new[] { "a", "quitter" }, all.ConvertAll(e => e.Gamertag.ToString()));
			Assert.True(all[1].PlayedHard);
			Assert.Equal(7000u, all[1].CompletionTime);
		}
	}

	/// <summary>The game's own objects, sync and level flow, on the one test game.</summary>
	[Collection("Game")]
	public class GameTests
	{
		[Fact]
		public void TwoManagersBringAnEntryFromOneContainerToTheOther()
		{
			SignedInGamer gamer = Gamer.SignedInGamers[0];
			var sent = new TopScoreListContainer(1, 500);
			var received = new TopScoreListContainer(1, 500);
			// Both managers sync through the same signed-in gamer, each into its own container.
			var a = new OnlineDataSyncManager(1, null);
			var b = new OnlineDataSyncManager(1, null);
			a.start(gamer, sent);
			b.start(gamer, received);
			// Passing manager a with the entry hands it to a for sending.
			sent.addEntry(0, new TopScoreEntry("far away", 42000, GameDifficulty.Hard), a);

			var time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
			var list = new List<TopScoreEntry>();
			bool sending = false;
			// Runs at most 20 updates of 16 ms each and stops as soon as the received container
			// lists an entry. sending records whether a ever reached SEND.
			for (int i = 0; i < 20 && list.Count == 0; i++)
			{
				a.Update(time);
				b.Update(time);
				sending |= a.MyState == OnlineDataSyncManager.State.SEND;
				received.GetList(0, null, false, TopScoreFilter.None, list);
			}

			// These stops pass true. The peer's earlier stop passes false, which makes it wait for
			// the running round.
			a.stop(null, true);
			b.stop(null, true);
			Assert.True(sending);
			Assert.Single(list);
			Assert.Equal(42000u, list[0].CompletionTime);
			// The entry arrived from the other manager, so it is not a local entry.
			Assert.False(list[0].IsLocalEntry);
		}

		[Fact]
		public void AStopThatWaitsForTheRoundEndsWhenABrokenPacketAbortsTheRound()
		{
			SignedInGamer gamer = Gamer.SignedInGamers[0];
			var host = new OnlineDataSyncManager(1, null);
			var peer = new OnlineDataSyncManager(1, null);
			host.start(gamer, new TopScoreListContainer(1, 500));
			peer.start(gamer, new TopScoreListContainer(1, 500));
			var time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
			host.Update(time);
			peer.Update(time); // joins the host and starts a round
			bool stopped = false;
			// The round begun by the peer's first update is still running, so the callback has not
			// run yet and isStopping reports true.
			peer.stop(() => stopped = true, false);
			Assert.True(peer.isStopping());

			// A third session joins the SystemLink session found and sends an empty packet. The
			// test expects the peer to take it as broken, abort the round, and so finish the
			// pending stop.
			NetworkSession other = NetworkSession.Join(NetworkSession.Find(NetworkSessionType.SystemLink, 1, null)[0]);
			try
			{
				other.LocalGamers[0].SendData(new PacketWriter(), SendDataOptions.ReliableInOrder);
				peer.Update(time);
			}
			finally
			{
				other.Dispose();
				host.stop(null, true);
				peer.stop(null, true);
			}
			Assert.True(stopped);
			Assert.False(peer.Enabled);
		}

		[Fact]
		public async Task InvisibleDeathAndWaterBecomeBareInteractionsThatKillAndLetSwim()
		{
			await TestGame.Enter();
			var world = TestGame.World("<GameWorld><Objects>" +
				"<InvisibleDeath UID=\"spikes\" Position=\"100 0\" HitBox=\"0 0 50 10\" KillPlayer=\"true\" KillEnemy=\"false\"/>" +
				"<InvisibleWater UID=\"pool\" Position=\"300 0\" HitBox=\"0 0 100 100\"/></Objects></GameWorld>", w =>
			{
				// Both replacers run as world optimizers. Afterwards "pool" is no longer found by
				// UID in the world, but its interaction owner still carries that UID.
				w.Optimizers.Add(new InvisibleDeathReplacer());
				w.Optimizers.Add(new InvisibleWaterReplacer());
			});

			ulong abilities = InteractionAbility.Death | InteractionAbility.Water;
			// A 4x4 box at x 120 lies inside the spikes hitbox, which spans x 100 to 150.
			var result = TestGame.Touch(world, abilities, new RectangleF(120, 0, 4, 4), out InteractionObject toucher);
			var death = DeathInteractionProperty.Context.Empty;
			// CheckDeath fills the context from the spikes attributes: KillPlayer true and
			// KillEnemy false.
			Assert.True(DeathInteractionProperty.CheckDeath(toucher, result, ref death));
			Assert.True(death.KillPlayer);
			Assert.False(death.KillEnemy);

			// A box at (350, 50) lies inside the pool's 300..400 by 0..100 area. It gives no
			// death, only one interaction with a Water property.
			result = TestGame.Touch(world, abilities, new RectangleF(350, 50, 4, 4), out toucher);
			Assert.False(DeathInteractionProperty.CheckDeath(toucher, result, ref death));
			Assert.Equal(1, result.Count);
			Assert.NotNull(result[0].GetProperty(InteractionAbility.Water));
			Assert.Equal("pool", result[0].Owner.UID.ToString());
			Assert.Null(world.FindByUID("pool"));
		}

		[Fact]
		public async Task BonusBrickPopsACollectableThatRisesFallsBouncesAndSettlesOnTheBrick()
		{
			await TestGame.Enter();
			var world = TestGame.World("""
				<GameWorld><SpriteSheet><SpriteSheet><Animations>
				  <SpriteAnimation Name="brick"><Frames><SpriteFrame TexFrame="0 0 32 32"/></Frames></SpriteAnimation>
				  <SpriteAnimation Name="coin"><Frames><SpriteFrame TexFrame="0 0 16 16"/></Frames></SpriteAnimation>
				</Animations></SpriteSheet></SpriteSheet><Objects>
				  <BrickBonus UID="brick" Position="100 -200" FrameName="brick" BonusFrameName="coin" BonusCount="1"/>
				</Objects></GameWorld>
				""");
			world.Update(TestGame.Step);

			var brick = (BrickBonus)world.FindByUID("brick");
			var collect = (CollectInteractionProperty)brick.Interaction.GetProperty(2ul);
			// The partner moves up, since negative y is up here: the coin rises above the brick
			// top of -200.
			var context = new CollectInteractionProperty.Context { PartnerMovement = new Vector2(0, -1) };
			collect.Execute(new InteractionObject(new GameObject(), world.Map.Interaction), ref context);
			// Exactly one live BouncingCollectable is expected after the hit.
			BouncingCollectable coin = world.Objects.OfType<BouncingCollectable>().Single(c => !c.Terminated);

			float top = coin.Position.Y;
			var heights = new List<float>();
			for (int i = 0; i < 200; i++)
			{
				world.Update(TestGame.Step);
				top = Math.Min(top, coin.Position.Y);
				heights.Add(coin.Position.Y);
			}

			// out of the brick (top at -200), back onto it, up again a little, then resting on it
			Assert.True(top < -250);
			// The first frame below -220 comes before the last frame above -230, so the coin falls
			// back onto the brick and then rises again.
			Assert.True(heights.FindIndex(y => y > -220) < heights.FindLastIndex(y => y < -230));
			// -216 is 16 above the brick top of -200, the height of the 16x16 coin frame.
			Assert.Equal(-216, coin.Position.Y, 1);
			Assert.Equal(100, coin.Position.X, 1);
		}

		[Fact]
		public async Task ContinueGoesThroughTheLoaderIntoTheUpcomingLevel()
		{
			await TestGame.Enter();
			Game1 game = TestGame.Game;
			var states = new List<string>();
			// Runs frames until done holds, appending ActiveStateName to states whenever it
			// differs from the last one recorded.
			Func<Func<bool>, bool> runUntil = done => TestGame.Run(() =>
			{
				if (states.Count == 0 || states[states.Count - 1] != game.ActiveStateName) states.Add(game.ActiveStateName);
				return done();
			});
			var gameStates = TestGame.Field<GameStateHandler>(game, "_stateHandler");
			// In the level means: the game state is "ingame", the level is loaded and no state
			// transition is running.
			Func<bool> inLevel = () => game.ActiveStateName == "ingame" && game.Ingame.IsLoaded && !gameStates.IsTransitioning;

			// the level starts as the menu starts it, and is left through its exit as SpaceWarp leaves it
			game.GameStatistic = new GameStatistic(game, game.GameWorldInfoCollection);
			game.Switch("loader", new LoaderData { Part = LoaderData.GamePart.Ingame, FileName = "level1" }, null, null, null);
			Assert.True(runUntil(inLevel));
			HashString next;
			// For level1 the next level is "level2", as asserted at the end.
			Assert.True(SpaceWarp.GetNextLevel(game, out next));
			game.GameStatistic.Complete();
			// The statistic is completed before Ingame switches to "complete" with the next
			// level's UID as data.
			game.Ingame.Switch("complete", next, null, null, null);
			var ingameStates = TestGame.Field<GameStateHandler>(game.Ingame, "_stateHandler");
			Assert.True(runUntil(() => ingameStates.Current == "complete"));

			// Cleared so that only the states after pressing continue are recorded.
			states.Clear();
			var complete = TestGame.Field<IngameComplete>(game.Ingame, "_completeState");
			// OnPushContinue is private, so it is called through reflection with a null sender and
			// empty click arguments, as a click on continue would be.
			typeof(IngameComplete).GetMethod("OnPushContinue", BindingFlags.NonPublic | BindingFlags.Instance)
				.Invoke(complete, new object[] { null, new GUIWidgetClickEventArgs() });
			Assert.True(runUntil(() => states.Contains("loader") && inLevel()));

			// The first state recorded after the clear is still "ingame", then the loader, then
			// the new level.
			Assert.Equal(new[] { "ingame", "loader", "ingame" }, states);
			Assert.Equal("level2", next.ToString());
			Assert.Equal(next, game.GameStatistic.WorldInfo.UID);
			Assert.Equal(1, game.GameStatistic.WorldInfo.LevelNr);
		}
	}
}
