/*
 * Fills a statistics screen for one level from that level's leaderboard entries. OnActivate first
 * blanks every text widget in the screen's group. If the statistic service exists and LevelNr is a
 * valid world index, it fetches the entry list for player one and tallies the valid entries:
 * completions and failures per difficulty, best, worst and average times, medal tiers, full
 * collectible sets and full awards. Each tally goes to a widget named after the group plus a
 * suffix, mostly as a rounded percentage of the valid entries followed by the raw count. LevelNr
 * must be set before OnActivate runs.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using DalriNo;

namespace Game
{
    public class GUIScreenLeaderboardStatistic
    {
        private GUIManager _manager;
        private string _groupName;
        /// <summary>
        /// Index into the world info list; when it is out of range, OnActivate leaves only blank
        /// widgets.
        /// </summary>
        public int LevelNr { get; set; }
        /// <summary>
        /// Static, so every instance shares it; set by the "-DebugLeaderboard" switch or by the
        /// cheat code screen.
        /// </summary>
        public static bool Available { get; set; }

        public GUIScreenLeaderboardStatistic(GUIManager manager, string screenName)
        {
            _manager = manager;
            _groupName = screenName;

            if (Commandline.GetBool("-DebugLeaderboard", false))
            {
                Available = true;
            }
        }

        public void OnActivate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            // Blanking first makes every early return below leave empty fields instead of another
            // level's figures.
            Clear();

            var gameStatisticService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            if (gameStatisticService == null)
            {
                return;
            }

            // LevelNr outside 0 to WorldInfos.Count - 1 leaves the screen blank after Clear.
            if ((LevelNr < 0) || (LevelNr >= gameStatisticService.GameStatistic.WorldInfos.Count))
            {
                return;
            }

            var levelname = LOC.Instance[gameStatisticService.GameStatistic.WorldInfos[LevelNr].Name];
            var widget = _manager.GetWidget<GUITextWidget>(_groupName + ".level");
            if (widget != null)
            {
                // The level name is shown with a count of 0 before the list is fetched, so a level
                // without entries still gets its title.
                widget.ComposedText = string.Format("{0} ({1})", levelname, 0);
            }


            var list = new List<TopScoreEntry>();
            var player = GuideProxy.Instance.GetGamer(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One]);
            // Fills list with the entries for this level; the loop below skips entries whose Valid
            // is false.
            gameStatisticService.GameStatistic.Leaderboards.GetList(LevelNr, player, false, TopScoreFilter.None, list);

            // With no entries, only the level title with 0 remains on screen.
            if (list.Count == 0)
            {
                return;
            }

            // Minimums start at uint.MaxValue and maximums at 0, so the first time of a difficulty
            // replaces both.
            uint minEasyCompletionTime = uint.MaxValue;
            uint maxEasyCompletionTime = 0;
            uint minNormalCompletionTime = uint.MaxValue;
            uint maxNormalCompletionTime = 0;
            uint minHardCompletionTime = uint.MaxValue;
            uint maxHardCompletionTime = 0;

            uint rare = 0;
            uint awards = 0;

            uint platinMedal = 0;
            uint goldMedal = 0;
            uint silverMedal = 0;
            uint bronzeMedal = 0;

            uint count = 0;
            uint easy = 0;
            uint normal = 0;
            uint hard = 0;
            // Sums are kept in whole seconds in ulong, so adding many entries has ample room.
            ulong easysec = 0;
            ulong normalsec = 0;
            ulong hardsec = 0;
            uint easytimes = 0;
            uint normaltimes = 0;
            uint hardtimes = 0;
            uint easyplayed = 0;
            uint normalplayed = 0;
            uint hardplayed = 0;
            uint easyfailed = 0;
            uint normalfailed = 0;
            uint hardfailed = 0;

            for (int i = 0; i < list.Count; i++)
            {
                var entry = list[i];
                if (!entry.Valid)
                {
                    continue;
                }

                count++;

                // Times are grouped by the entry's Difficulty, while the played, completed and
                // failed counts below come from separate per-difficulty flags, so one entry can
                // count under several difficulties.
                switch ((GameDifficulty)entry.Difficulty)
                {
                    case GameDifficulty.Easy:
                        easysec += entry.CompletionTime / 1000;
                        easytimes++;
                        minEasyCompletionTime = System.Math.Min(minEasyCompletionTime, entry.CompletionTime);
                        maxEasyCompletionTime = System.Math.Max(maxEasyCompletionTime, entry.CompletionTime);
                        break;

                    case GameDifficulty.Normal:
                        normalsec += entry.CompletionTime / 1000;
                        normaltimes++;
                        minNormalCompletionTime = System.Math.Min(minNormalCompletionTime, entry.CompletionTime);
                        maxNormalCompletionTime = System.Math.Max(maxNormalCompletionTime, entry.CompletionTime);
                        break;

                    case GameDifficulty.Hard:
                        hardsec += entry.CompletionTime / 1000;
                        hardtimes++;
                        minHardCompletionTime = System.Math.Min(minHardCompletionTime, entry.CompletionTime);
                        maxHardCompletionTime = System.Math.Max(maxHardCompletionTime, entry.CompletionTime);
                        break;
                }

                if (entry.PlayedEasy) easyplayed++;
                if (entry.PlayedNormal) normalplayed++;
                if (entry.PlayedHard) hardplayed++;

                if (entry.CompletedEasy) easy++;
                if (entry.CompletedNormal) normal++;
                if (entry.CompletedHard) hard++;

                // Failed means played but not completed on that difficulty.
                if (entry.PlayedEasy && !entry.CompletedEasy) easyfailed++;
                if (entry.PlayedNormal && !entry.CompletedNormal) normalfailed++;
                if (entry.PlayedHard && !entry.CompletedHard) hardfailed++;

                // The else-if chain counts each entry under its highest medal only, so the four
                // medal counts together never exceed count.
                if (entry.PlatinMedal) platinMedal++;
                else if (entry.GoldMedal) goldMedal++;
                else if (entry.SilverMedal) silverMedal++;
                else if (entry.BronzeMedal) bronzeMedal++;

                if (entry.AllRareCollectibles) rare++;
                if (entry.AllAwards) awards++;
            }

            GUITextWidget textWidget = null;
            string level = LOC.Instance[gameStatisticService.GameStatistic.WorldInfos[LevelNr].Name];

            textWidget = _manager.GetWidget<GUITextWidget>(_groupName + ".level");
            if (textWidget != null)
            {
                // Replaces the earlier 0 with the number of valid entries.
                textWidget.ComposedText = string.Format("{0} ({1})", level, count);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".easy.completed"));
            if (textWidget != null)
            {
                // Each percentage is taken over all valid entries; for example, 3 of 8 gives "38%
                // (3)".
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(easy, count), easy);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".easy.failed"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(easyfailed, count), easyfailed);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".easy.besttime"));
            if (textWidget != null)
            {
                // Shows "-" when no entry completed Easy; otherwise shows the fastest Easy time.
                textWidget.ComposedText = easy > 0 ? GameTimeHelper.ToPrettyString((int)minEasyCompletionTime) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".easy.worsttime"));
            if (textWidget != null)
            {
                textWidget.ComposedText = easy > 0 ? GameTimeHelper.ToPrettyString((int)maxEasyCompletionTime) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".easy.avgtime"));
            if (textWidget != null)
            {
                // The average is built from whole seconds: times of 61500 and 90400 give (61 + 90)
                // / 2 = 75 by integer division, passed on as 75000.
                textWidget.ComposedText = easy > 0 && easytimes > 0 ? GameTimeHelper.ToPrettyString((int)(easysec / easytimes * 1000)) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".normal.completed"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(normal, count), normal);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".normal.failed"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(normalfailed, count), normalfailed);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".normal.besttime"));
            if (textWidget != null)
            {
                textWidget.ComposedText = normal > 0 ? GameTimeHelper.ToPrettyString((int)minNormalCompletionTime) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".normal.worsttime"));
            if (textWidget != null)
            {
                textWidget.ComposedText = normal > 0 ? GameTimeHelper.ToPrettyString((int)maxNormalCompletionTime) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".normal.avgtime"));
            if (textWidget != null)
            {
                textWidget.ComposedText = normal > 0 && normaltimes > 0 ? GameTimeHelper.ToPrettyString((int)(normalsec / normaltimes * 1000)) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".hard.completed"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(hard, count), hard);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".hard.failed"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(hardfailed, count), hardfailed);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".hard.besttime"));
            if (textWidget != null)
            {
                // The Hard figures follow the same rules as Easy and Normal, using the Hard
                // counters.
                textWidget.ComposedText = hard > 0 ? GameTimeHelper.ToPrettyString((int)minHardCompletionTime) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".hard.worsttime"));
            if (textWidget != null)
            {
                textWidget.ComposedText = hard > 0 ? GameTimeHelper.ToPrettyString((int)maxHardCompletionTime) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".hard.avgtime"));
            if (textWidget != null)
            {
                textWidget.ComposedText = hard > 0 && hardtimes > 0 ? GameTimeHelper.ToPrettyString((int)(hardsec / hardtimes * 1000)) : "-";
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".medal.platin"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(platinMedal, count), platinMedal);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".medal.gold"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(goldMedal, count), goldMedal);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".medal.silver"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(silverMedal, count), silverMedal);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".medal.bronze"));
            if (textWidget != null)
            {
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(bronzeMedal, count), bronzeMedal);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".medal.none"));
            if (textWidget != null)
            {
                // Entries without a medal are the valid entries minus those counted in any medal
                // tier.
                uint noMedal = System.Math.Max(0u, (count - platinMedal) - goldMedal - silverMedal - bronzeMedal);
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(noMedal, count), noMedal);
            }


            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".collectables"));
            if (textWidget != null)
            {
                // rare counts entries that have all rare collectibles.
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(rare, count), rare);
            }

            textWidget = _manager.GetWidget<GUITextWidget>((HashString)(_groupName + ".awards"));
            if (textWidget != null)
            {
                // awards counts entries with every award, shown like the other figures as a
                // rounded share of count and the raw number.
                textWidget.ComposedText = string.Format("{0}% ({1})", ToPercent(awards, count), awards);
            }
        }

        /// <summary>
        /// Returns value as a rounded percentage of max, or 0 when max is 0; for example, 1 of 3
        /// gives 33.
        /// </summary>
        private float ToPercent(uint value, uint max)
        {
            if (max == 0)
            {
                return 0;
            }

            // Math.Round rounds exact halves to the even neighbour, so 1 of 8 (12.5) gives 12.
            return (float)System.Math.Round((100f * value / max), 0);
        }

        /// <summary>
        /// Blanks the text of every text widget enclosed by the group and leaves other widget types
        /// as they are; does nothing if the group is missing.
        /// </summary>
        private void Clear()
        {
            var group = _manager.GetGroup((HashString)_groupName);
            if (group == null)
            {
                return;
            }

            var children = new List<MapLayerEntry<GameObject>>();
            group.GetEnclosed(children);

            for (int i = 0; i < children.Count; i++)
            {
                var widget = children[i].Owner as GUITextWidget;
                if (widget != null)
                {
                    widget.ComposedText = null;
                }
            }
        }
    }

}
