using System;
using System.Collections.Generic;
using System.IO;
using DalriNo;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Xunit;

namespace Game.Tests
{
	public class LeaderboardTests
	{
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

			var c = new TopScoreListContainer(2, 500);
			c.addEntry(1, new TopScoreEntry("slow", 90000, GameDifficulty.Normal), null);
			c.addEntry(1, new TopScoreEntry("fast", 30000, GameDifficulty.Hard), null);
			c.addEntry(1, new TopScoreEntry("mid", 60000, GameDifficulty.Normal), null);
			c.addEntry(1, new TopScoreEntry("SLOW", 95000, GameDifficulty.Easy), null); // same gamer, worse run: kept out
			c.addEntry(0, new TopScoreEntry("other", 1000, GameDifficulty.Normal), null);

			var stream = new MemoryStream();
			c.save(stream);
			stream.Position = 0;
			var loaded = new TopScoreListContainer(stream);

			int page;
			var all = List(loaded, 1, TopScoreFilter.None, out page);
			Assert.Equal(new[] { "fast", "mid", "slow" }, all.ConvertAll(e => e.Gamertag.ToString()));
			Assert.Equal(new[] { 1, 2, 3 }, all.ConvertAll(e => e.RankAtLastPageFill));
			Assert.Equal(90000u, all[2].CompletionTime);

			var normal = List(loaded, 1, TopScoreFilter.DifficultyNormal, out page);
			Assert.Equal(new[] { "mid", "slow" }, normal.ConvertAll(e => e.Gamertag.ToString()));
			Assert.Empty(List(loaded, 1, TopScoreFilter.DifficultyEasy, out page));
			Assert.Equal(-1, page);
		}

		[Fact]
		public void CancelledRunAddsStatisticALaterRunItsTimeAndCapacityDropsTheWorst()
		{
			var c = new TopScoreListContainer(1, 2);
			var cancelled = new TopScoreEntry("quitter", uint.MaxValue, GameDifficulty.Hard) { PlayedHard = true };
			c.UpdateStatistic(0, cancelled);
			c.addEntry(0, new TopScoreEntry("a", 5000, GameDifficulty.Normal) { CompletedNormal = true }, null);
			c.addEntry(0, new TopScoreEntry("quitter", 7000, GameDifficulty.Easy), null);
			c.addEntry(0, new TopScoreEntry("late", 9000, GameDifficulty.Easy), null); // past the capacity of 2

			int page;
			var all = List(c, 0, TopScoreFilter.None, out page);
			Assert.Equal(new[] { "a", "quitter" }, all.ConvertAll(e => e.Gamertag.ToString()));
			Assert.True(all[1].PlayedHard);
			Assert.Equal(7000u, all[1].CompletionTime);
		}
	}

	[Collection("Game")]
	public class OnlineSyncTests
	{
		[Fact]
		public void TwoManagersBringAnEntryFromOneContainerToTheOther()
		{
			SignedInGamer gamer = Gamer.SignedInGamers[0];
			var sent = new TopScoreListContainer(1, 500);
			var received = new TopScoreListContainer(1, 500);
			var a = new OnlineDataSyncManager(1, null);
			var b = new OnlineDataSyncManager(1, null);
			a.start(gamer, sent);
			b.start(gamer, received);
			sent.addEntry(0, new TopScoreEntry("far away", 42000, GameDifficulty.Hard), a);

			var time = new GameTime(TimeSpan.Zero, TimeSpan.FromMilliseconds(16));
			var list = new List<TopScoreEntry>();
			bool sending = false;
			for (int i = 0; i < 20 && list.Count == 0; i++)
			{
				a.Update(time);
				b.Update(time);
				sending |= a.MyState == OnlineDataSyncManager.State.SEND;
				received.GetList(0, null, false, TopScoreFilter.None, list);
			}

			a.stop(null, true);
			b.stop(null, false);
			Assert.True(sending);
			Assert.Single(list);
			Assert.Equal(42000u, list[0].CompletionTime);
			Assert.False(list[0].IsLocalEntry);
			Assert.False(a.Enabled || b.Enabled || a.isStopping() || b.isStopping());
		}
	}
}
