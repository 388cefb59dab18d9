/*
 * Fills a level-select screen's named text widgets with one world's information and the player's
 * statistics for it. Update first builds the display strings, starting from localized default
 * texts, and replaces them from _worldStats when a record exists. It then writes those strings to
 * widgets whose names are a basename plus a fixed suffix, and skips any widget the screen lacks.
 * UpdateOverview and UpdateDetails pass null for the other basename, so only one of the two blocks
 * runs. The struct only holds references to the manager, info and statistics handed to it.
 */
using System;
using Protein;

namespace Game
{
    /// <summary>
    /// helper for using GUI widgets to display world info and stats
    /// </summary>
    public struct GUIHelperLevelStats
    {
        private GUIManager _manager;
        private GameWorldInfo _worldInfo;
        /// <summary>
        /// May be null when the player has no record for this world; Update then shows defaults,
        /// zero collected, and the level as locked.
        /// </summary>
        private GameStatistic.WorldStatistic _worldStats;

        public GUIHelperLevelStats(GUIManager manager, GameWorldInfo worldInfo, GameStatistic.WorldStatistic worldStats)
        {
            _manager = manager;
            _worldInfo = worldInfo;
            _worldStats = worldStats;
        }

        /// <summary>
        /// update the screen for information in overview screen
        /// </summary>
        /// <param name="overviewBasename">"name" of the screen in overview mode</param>
        public void UpdateOverview(string overviewBasename)
        {
            Update(overviewBasename, null);
        }

        /// <summary>
        /// update the screen for information in detail screen
        /// </summary>
        /// <param name="detailBasename">"name" of the screen in detail mode</param>
        public void UpdateDetails(string detailBasename)
        {
            Update(null, detailBasename);
        }

        /// <summary>
        /// update the screens
        /// </summary>
        /// <param name="overviewBasename">"name" of the screen in overview mode</param>
        /// <param name="detailBasename">"name" of the screen in detail mode</param>
        public void Update(string overviewBasename, string detailBasename)
        {
            // These defaults remain whenever no statistics exist or a particular value is not
            // available; currentTime uses the same default key as bestTime.
            string collectables = LOC.Instance["loc_level_collectables_value_default"],
                bestTime = LOC.Instance["loc_level_besttime_value_default"],
                totalTime = LOC.Instance["loc_level_totaltime_value_default"],
                progress = LOC.Instance["loc_level_progress_value_default"],
                currentTime = LOC.Instance["loc_level_besttime_value_default"];

            if (_worldStats != null)
            {
                // Shows collected rare items against the world's total, and a negative total is
                // shown as 0.
                collectables = string.Format(LOC.Instance["loc_level_collectables_value"],
                    _worldStats.RareCollectables.CollectedCount, Math.Max(0, _worldInfo.RareCollectableCount));

                // Total play time stays at its default unless it is positive; the cast drops any
                // fractional part before formatting.
                if (_worldStats.TotalPlayTime > 0)
                {
                    totalTime = GameTimeHelper.ToPrettyString((int)_worldStats.TotalPlayTime);
                }

                progress = string.Format(LOC.Instance["loc_level_progress_value"], _worldStats.GetCompletion(_worldInfo));

                // Both times require a valid completion record: best is the minimum recorded
                // completion time and current is the most recent one.
                if (_worldStats.CompletionTime.Valid)
                {
                    bestTime = GameTimeHelper.ToPrettyString((int)_worldStats.CompletionTime.Min);
                    currentTime = GameTimeHelper.ToPrettyString((int)_worldStats.CompletionTime.RecentValue);
                }
            }
            else
            {
                // Without statistics the player has collected nothing, so the count is 0 out of
                // the world's total.
                collectables = string.Format(LOC.Instance["loc_level_collectables_value"],
                    0, _worldInfo.RareCollectableCount);
            }

            GUITextWidget w;
            // Overview block: name, progress, collectables, total time and lock state.
            if (!string.IsNullOrEmpty(overviewBasename))
            {
                w = _manager.GetWidget((HashString) string.Format("{0}.name", overviewBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = LOC.Instance[_worldInfo.Name];

                w = _manager.GetWidget((HashString) string.Format("{0}.progress.value", overviewBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = progress;

                w = _manager.GetWidget((HashString) string.Format("{0}.collectables.value", overviewBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = collectables;

                w = _manager.GetWidget((HashString) string.Format("{0}.totaltime.value", overviewBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = totalTime;

                // A world with no statistics counts as locked. The -UnlockLevel command line
                // switch overrides this and shows every level as unlocked.
                var locked = _worldStats == null || _worldStats.Locked;
                if (Commandline.GetBool("-UnlockLevel", false))
                    locked = false;

                w = _manager.GetWidget((HashString) string.Format("{0}.locked", overviewBasename)) as GUITextWidget;
                // The widget named "locked" is enabled when the level is not locked.
                if (w != null)
                    w.Enabled = !locked;
            }

            if (!string.IsNullOrEmpty(detailBasename))
            {
                // Each medal line uses the same three-way choice. It shows the earned text if the
                // statistics record the medal, otherwise the complete-the-level text if the world
                // marks that medal as JustComplete, otherwise the target time for the medal.
                w = _manager.GetWidget((HashString) string.Format("{0}.medal.platin.value", detailBasename)) as GUITextWidget;
                if (w != null)
                {
                    if (_worldStats != null && _worldStats.PlatinMedal)
                    {
                        w.ComposedText = LOC.Instance["loc_level_medal_value_earned"];
                    }
                    else if (_worldInfo != null && _worldInfo.TimePlatinJustComplete)
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value_completelevel"]);
                    else
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_platin_value"], GameTimeHelper.ToPrettyString(_worldInfo.TimePlatin));
                }

                w = _manager.GetWidget((HashString) string.Format("{0}.medal.gold.value", detailBasename)) as GUITextWidget;
                if (w != null)
                {
                    if (_worldStats != null && _worldStats.GoldMedal)
                    {
                        w.ComposedText = LOC.Instance["loc_level_medal_value_earned"];
                    }
                    else if (_worldInfo != null && _worldInfo.TimeGoldJustComplete)
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value_completelevel"]);
                    else
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value"], GameTimeHelper.ToPrettyString(_worldInfo.TimeGold));
                }

                w = _manager.GetWidget((HashString) string.Format("{0}.medal.silver.value", detailBasename)) as GUITextWidget;
                if (w != null)
                {
                    if (_worldStats != null && _worldStats.SilverMedal)
                    {
                        w.ComposedText = LOC.Instance["loc_level_medal_value_earned"];
                    }
                    else if (_worldInfo != null && _worldInfo.TimeSilverJustComplete)
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value_completelevel"]);
                    else
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value"], GameTimeHelper.ToPrettyString(_worldInfo.TimeSilver));
                }

                w = _manager.GetWidget((HashString) string.Format("{0}.medal.bronze.value", detailBasename)) as GUITextWidget;
                if (w != null)
                {
                    if (_worldStats != null && _worldStats.BronzeMedal)
                    {
                        w.ComposedText = LOC.Instance["loc_level_medal_value_earned"];
                    }
                    else if (_worldInfo != null && _worldInfo.TimeBronzeJustComplete)
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value_completelevel"]);
                    else
                        w.ComposedText = string.Format(LOC.Instance["loc_level_medal_value"], GameTimeHelper.ToPrettyString(_worldInfo.TimeBronze));
                }

                // The best and current times share the valid-record condition computed above, so
                // both are defaults or both come from statistics.
                w = _manager.GetWidget((HashString) string.Format("{0}.besttime.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = bestTime;

                w = _manager.GetWidget((HashString) string.Format("{0}.currenttime.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = currentTime;


                // Unlike the other widgets, these set Text to a localization key
                // ("loc_yes"/"loc_no") rather than setting ComposedText to resolved text.
                w = _manager.GetWidget((HashString) string.Format("{0}.completed.easy.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.Text = ((_worldStats != null && _worldStats.CompletedEasy) ? "loc_yes" : "loc_no");

                w = _manager.GetWidget((HashString) string.Format("{0}.completed.normal.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.Text = ((_worldStats != null && _worldStats.CompletedNormal) ? "loc_yes" : "loc_no");

                w = _manager.GetWidget((HashString) string.Format("{0}.completed.hard.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.Text = ((_worldStats != null && _worldStats.CompletedHard) ? "loc_yes" : "loc_no");

                // The detail screen repeats the same collectables and progress strings that the
                // overview block writes.
                w = _manager.GetWidget((HashString) string.Format("{0}.collectables.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = collectables;

                w = _manager.GetWidget((HashString) string.Format("{0}.progress.value", detailBasename)) as GUITextWidget;
                if (w != null)
                    w.ComposedText = progress;
            }
        }
    }
}
