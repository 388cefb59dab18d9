/*
 * Shows one level at a time, using a chain of two page groups, "level1" and "level2", with the
 * level's name, screenshot, lock state, progress, collectables, total time and best medal. Prev
 * and next pushes only move _pageIndex. The group's show handler then calls UpdatePage, which
 * reads world info and statistics from the game services and fills whichever group _pageIndex % 2
 * selects, so consecutive levels alternate between the two groups. Pushing the screenshot of an
 * unlocked level raises OnPush with that level's world info.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using System;
using System.Linq;
using Protein;


namespace Game
{
        public class GUIScreenLevelSelect
        {
                private const string LevelListGroupNamePrefix = "level";

                private GUIManager _manager;
                private int _pageIndex;
                /// <summary>
                /// Lock state of the level last drawn by UpdatePage; OnPushScreenshot reads it, so
                /// it reflects the most recent show.
                /// </summary>
                private bool _isLocked;
                /// <summary>
                /// Two groups used in turn; level n is drawn into _pageChain[n % 2].
                /// </summary>
                private Page[] _pageChain = new Page[2];


                /// <summary>
                /// Raised when an unlocked level's screenshot is pushed, carrying the pushed widget
                /// and the world info of the level shown.
                /// </summary>
                public delegate void LevelSelectedDelegate(GUIWidget sender, GameWorldInfo worldInfo);
                public event LevelSelectedDelegate OnPush;


                public GUIScreenLevelSelect(GUIManager manager)
                {
                        _manager = manager;

                        string[] groupNames = new string[2]
                        {
                                string.Format( "{0}1",LevelListGroupNamePrefix ),
                                string.Format( "{0}2",LevelListGroupNamePrefix ),
                        };

                        // Each page's widgets are optional, so handlers are only connected for the
                        // widgets the layout has. Both groups share the same handlers and the
                        // single _pageIndex.
                        for (int groupNr = 0; groupNr < _pageChain.Length; groupNr++)
                        {
                                string groupName = groupNames[groupNr];
                                _pageChain[groupNr] = new Page(manager, groupName);

                                if (_pageChain[groupNr].Group != null)
                                {
                                        var show = new GUIShowGroupDelegate(OnShowPage);
                                        manager.ConnectShow(_pageChain[groupNr].Group.UID, show);
                                }

                                if (_pageChain[groupNr].Prev != null)
                                {
                                        var push = new GUIWidgetClickDelegate(OnPrevPage);
                                        manager.ConnectPush(_pageChain[groupNr].Prev.UID, push);
                                }

                                if (_pageChain[groupNr].Next != null)
                                {
                                        var push = new GUIWidgetClickDelegate(OnNextPage);
                                        manager.ConnectPush(_pageChain[groupNr].Next.UID, push);
                                }

                                if (_pageChain[groupNr].Screenshot != null)
                                {
                                        var push = new GUIWidgetClickDelegate(OnPushScreenshot);
                                        manager.ConnectPush(_pageChain[groupNr].Screenshot.UID, push);
                                }
                        }
                }


                /// <summary>
                /// Only resets the index to the first level; the page is drawn when its group is
                /// next shown.
                /// </summary>
                public void Activate()
                {
                        _pageIndex = 0;
                }

                /// <summary>
                /// Redraws on every show callback, whether the group is being shown or hidden,
                /// since the flag is not checked.
                /// </summary>
                private void OnShowPage(GUIGroup sender, bool show)
                {
                        UpdatePage();
                }

                private void OnPushScreenshot(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        // Locked level: clears the push's target group and raises no event.
                        if (_isLocked)
                        {
                                args.TargetGroup = HashString.Empty;
                                return;
                        }

                        // Without subscribers, the push does nothing here.
                        if (OnPush != null)
                        {
                                var worldInfoService = _manager.Game.Services.GetService(typeof(IGameWorldInfoService)) as IGameWorldInfoService;
                                GameWorldInfo worldInfo = worldInfoService.GameWorldInfoCollection[_pageIndex];
                                OnPush(sender, worldInfo);
                        }
                }

                /// <summary>
                /// Reads the level at _pageIndex and its statistic and writes them into that
                /// index's page group. It needs both services registered and _pageIndex within the
                /// world collection.
                /// </summary>
                private void UpdatePage()
                {
                        var worldInfoService = _manager.Game.Services.GetService(typeof(IGameWorldInfoService)) as IGameWorldInfoService;
                        var statsService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
                        GameWorldInfo worldInfo = worldInfoService.GameWorldInfoCollection[_pageIndex];
                        GameStatistic.WorldStatistic worldStat = statsService.GameStatistic.FindWorldStatistic(worldInfo.UID);

                        // A level with no statistic record counts as locked.
                        _isLocked = (null == worldStat || worldStat.Locked);

                        // The -UnlockLevel command-line switch clears the lock for every level
                        // drawn.
                        if (Commandline.GetBool("-UnlockLevel", false))
                        {
                                _isLocked = false;
                        }


                        // Defaults for a level with no statistic: 0 collectables out of the
                        // level's total, plus the default time and progress texts.
                        string collectablesText = string.Format(LOC.Instance["loc_level_collectables_value"], 0, worldInfo.RareCollectableCount);
                        string totalTimeText = LOC.Instance["loc_level_totaltime_value_default"];
                        string progressText = LOC.Instance["loc_level_progress_value_default"];
                        HashString medalSprite = HashString.Empty;

                        if (null != worldStat)
                        {
                                collectablesText = string.Format(LOC.Instance["loc_level_collectables_value"], worldStat.RareCollectables.CollectedCount, Math.Max(0, worldInfo.RareCollectableCount));

                                // A total play time of 0 or less keeps the default time text.
                                if (worldStat.TotalPlayTime > 0)
                                {
                                        totalTimeText = GameTimeHelper.ToPrettyString((int)worldStat.TotalPlayTime);
                                }

                                progressText = string.Format(LOC.Instance["loc_level_progress_value"], worldStat.GetCompletion(worldInfo));

                                // Only the best medal is shown, checked in the order platinum,
                                // gold, silver, bronze; with none, the sprite stays empty and the
                                // medal widget is disabled.
                                if (worldStat.PlatinMedal)
                                {
                                        medalSprite = "menu_medal_platinum";
                                }
                                else if (worldStat.GoldMedal)
                                {
                                        medalSprite = "menu_medal_gold";
                                }
                                else if (worldStat.SilverMedal)
                                {
                                        medalSprite = "menu_medal_silver";
                                }
                                else if (worldStat.BronzeMedal)
                                {
                                        medalSprite = "menu_medal_bronze";
                                }
                        }


                        // Example: index 3 draws into _pageChain[1] ("level2"), and index 4 draws
                        // into _pageChain[0] ("level1").
                        Page page = _pageChain[_pageIndex % 2];

                        if (null != page.Prev)
                        {
                                page.Prev.Enabled = _pageIndex > 0;
                        }

                        if (null != page.Next)
                        {
                                // Next stays enabled while another level follows: with 5 levels,
                                // index 3 gives 4 < 5 (enabled) and index 4 gives 5 < 5
                                // (disabled).
                                page.Next.Enabled = (_pageIndex + 1) < worldInfoService.GameWorldInfoCollection.Count;
                        }

                        if (null != page.Screenshot)
                        {
                                page.Screenshot.ComposedFrameName = worldInfo.Screenshot;
                        }

                        if (null != page.Name)
                        {
                                page.Name.ComposedText = LOC.Instance[worldInfo.Name];
                        }

                        if (null != page.Progress)
                        {
                                page.Progress.ComposedText = progressText;
                        }

                        if (null != page.Collectibles)
                        {
                                page.Collectibles.ComposedText = collectablesText;
                        }

                        if (null != page.TotalTime)
                        {
                                page.TotalTime.ComposedText = totalTimeText;
                        }

                        if (null != page.Locked)
                        {
                                // The locked widget is enabled when the level is unlocked, the
                                // inverse of _isLocked.
                                page.Locked.Enabled = !_isLocked;
                        }

                        if (null != page.Medal)
                        {
                                page.Medal.Enabled = !HashString.IsNullOrEmpty(medalSprite);
                                page.Medal.FrameName = medalSprite;
                        }
                }

                /// <summary>
                /// At the last level, the index is kept and the push's target group is cleared;
                /// otherwise the index advances, and the page shown next draws the new level.
                /// </summary>
                private void OnNextPage(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        var worldInfoService = _manager.Game.Services.GetService(typeof(IGameWorldInfoService)) as IGameWorldInfoService;

                        if ((_pageIndex + 1) < worldInfoService.GameWorldInfoCollection.Count)
                        {
                                _pageIndex++;
                        }
                        else
                        {
                                args.TargetGroup = HashString.Empty;
                        }
                }

                /// <summary>
                /// At the first level, the index is kept and the push's target group is cleared;
                /// otherwise the index moves back one.
                /// </summary>
                private void OnPrevPage(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        if (_pageIndex > 0)
                        {
                                _pageIndex--;
                        }
                        else
                        {
                                args.TargetGroup = HashString.Empty;
                        }
                }



                /// <summary>
                /// Widgets of one page group, looked up by names built from the group name; any of
                /// them is null when the layout lacks it.
                /// </summary>
                private class Page
                {
                        public GUIGroup Group;

                        public GUIWidget Prev;
                        public GUIWidget Next;

                        public GUITextWidget Name;
                        public GUITextWidget Locked;

                        public GUIImageWidget Screenshot;
                        public GUITextWidget Progress;
                        public GUITextWidget Collectibles;
                        public GUITextWidget TotalTime;
                        public GUIImageWidget Medal;


                        public Page(GUIManager manager, string groupName)
                        {
                                Group = manager.GetGroup(groupName);

                                Prev = manager.GetWidget(string.Format("{0}.prev", groupName));
                                Next = manager.GetWidget(string.Format("{0}.next", groupName));

                                Name = manager.GetWidget(string.Format("{0}.name", groupName)) as GUITextWidget;
                                Locked = manager.GetWidget(string.Format("{0}.locked", groupName)) as GUITextWidget;

                                Screenshot = manager.GetWidget(string.Format("{0}.screenshot", groupName)) as GUIImageWidget;
                                Progress = manager.GetWidget(string.Format("{0}.progress.value", groupName)) as GUITextWidget;
                                Collectibles = manager.GetWidget(string.Format("{0}.collectables.value", groupName)) as GUITextWidget;
                                TotalTime = manager.GetWidget(string.Format("{0}.totaltime.value", groupName)) as GUITextWidget;
                                Medal = manager.GetWidget(string.Format("{0}.medal", groupName)) as GUIImageWidget;
                        }
                }
        }
}
