/*
 * Holds two screen controllers. GUIScreenRestartLevel moves focus to the button for the current
 * difficulty when its group is shown, and restarts the level at the pushed difficulty through the
 * in-game state service. GUIScreenAwards lists every award's title with a done image for unlocked
 * ones, shows progress and score totals, and switches the description text to whichever award
 * title gets focus. It rebuilds all of this each time its group is shown.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using System;
using System.Linq;


namespace Game
{
        public class GUIScreenRestartLevel
        {
                private GUIManager _manager;

                /// <summary>
                /// Widget names built from the screen name, such as "screen.easy", used both to
                /// connect the push handlers and to move focus.
                /// </summary>
                private HashString _groupName;
                private HashString _easyName;
                private HashString _normalName;
                private HashString _hardName;


                public GUIScreenRestartLevel(GUIManager manager, string screenName)
                {
                        _manager = manager;

                        _groupName = screenName;
                        _easyName = string.Format("{0}.easy", screenName);
                        _normalName = string.Format("{0}.normal", screenName);
                        _hardName = string.Format("{0}.hard", screenName);

                        var show = new GUIShowGroupDelegate(OnShowGroup);
                        _manager.ConnectShow(_groupName, show);

                        var push = new GUIWidgetClickDelegate(OnPushEasy);
                        _manager.ConnectPush(_easyName, push);

                        push = new GUIWidgetClickDelegate(OnPushNormal);
                        _manager.ConnectPush(_normalName, push);

                        push = new GUIWidgetClickDelegate(OnPushHard);
                        _manager.ConnectPush(_hardName, push);
                }


                /// <summary>
                /// Acts only when the group is being shown; if no statistic service is registered,
                /// or the difficulty matches none of the three cases, focus is left unchanged.
                /// </summary>
                private void OnShowGroup(GUIGroup sender, bool show)
                {
                        if (!show) return;
                        var statsService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
                        if (null == statsService) return;

                        switch (statsService.GameStatistic.GameDifficulty)
                        {
                        case GameDifficulty.Easy:
                                sender.TryChangeFocus(_easyName, true);
                                break;

                        case GameDifficulty.Normal:
                                sender.TryChangeFocus(_normalName, true);
                                break;

                        case GameDifficulty.Hard:
                                sender.TryChangeFocus(_hardName, true);
                                break;
                        }
                }

                private void OnPushEasy(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        Restart(GameDifficulty.Easy);
                }

                private void OnPushNormal(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        Restart(GameDifficulty.Normal);
                }

                private void OnPushHard(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        Restart(GameDifficulty.Hard);
                }

                /// <summary>
                /// Does nothing if no in-game state service is registered.
                /// </summary>
                private void Restart(GameDifficulty difficulty)
                {
                        var ingameService = _manager.Game.Services.GetService(typeof(IIngameStateService)) as IIngameStateService;
                        if (null == ingameService) return;
                        ingameService.RestartLevel(difficulty);
                }
        }


        public class GUIScreenAwards
        {
                private GUIManager _manager;
                private string _groupName;
                private GUITextWidget _description;
                private GUITextWidget _count;
                private GUITextWidget _score;


                public GUIScreenAwards(GUIManager manager, string screenName)
                {
                        _manager = manager;
                        _groupName = screenName;
                        _description = manager.GetWidget(string.Format("{0}.text", screenName)) as GUITextWidget;
                        _count = manager.GetWidget(string.Format("{0}.count.value", screenName)) as GUITextWidget;
                        _score = manager.GetWidget(string.Format("{0}.score.value", screenName)) as GUITextWidget;

                        var handler = new GUIShowGroupDelegate(OnShowGroup);
                        _manager.ConnectShow(_groupName, handler);

                        UpdateWidgets();
                }

                /// <summary>
                /// For award index i, writes its title into widget "screen.award(i+1)" and connects
                /// a focus handler to it, sets the matching done image's Enabled from the unlock
                /// state, and finally writes the totals. The description starts on award 0. Without
                /// a statistic service it returns before touching any widget.
                /// </summary>
                private void UpdateWidgets()
                {
                        var statsService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
                        if (null == statsService) return;

                        for (int index = 0; index < AwardInfo.GetInfoCount(); index++)
                        {
                                AwardInfo info = AwardInfo.GetInfo(index);

                                if (0 == index)
                                {
                                        _description.ComposedText = string.Format(LOC.Instance["loc_awards_description"],
                                                LOC.Instance[info.Description], LOC.Instance[info.Title], info.Score);
                                }

                                // Widget suffixes are one-based, so award index 0 maps to
                                // "award1".
                                GUITextWidget awardText = _manager.GetWidget(string.Format("{0}.award{1}", _groupName, 1 + index)) as GUITextWidget;

                                if (null != awardText)
                                {
                                        var handler = new GUIWidgetFocusDelegate(OnFocusAward);
                                        _manager.ConnectFocus(awardText.UID, handler);

                                        awardText.ComposedText = LOC.Instance[info.Title];
                                }

                                GUIImageWidget doneImage = _manager.GetWidget(string.Format("{0}.done{1}", _groupName, 1 + index)) as GUIImageWidget;

                                if (null != doneImage)
                                {
                                        doneImage.Enabled = statsService.GameStatistic.Awards.IsUnlocked(info.Id);
                                }
                        }

                        // Totals: the number of unlocked awards out of all awards, and the earned
                        // score out of the total available score.
                        _count.ComposedText = string.Format( LOC.Instance["loc_awards_progress_value"], statsService.GameStatistic.Awards.Count, AwardInfo.GetInfoCount() );
                        _score.ComposedText = string.Format( LOC.Instance["loc_awards_score_value"], statsService.GameStatistic.Awards.Score, AwardInfo.GetTotalScore() );
                }

                private void OnShowGroup(GUIGroup sender, bool show)
                {
                        if (!show) return;
                        UpdateWidgets();
                }

                /// <summary>
                /// Identifies the focused award by comparing the widget's displayed text with each
                /// localized title, so the first award whose title matches wins. A widget whose
                /// text matches no title leaves the description unchanged.
                /// </summary>
                private void OnFocusAward(GUIWidget sender)
                {
                        GUITextWidget textWidget = sender as GUITextWidget;

                        for (int index = 0; index < AwardInfo.GetInfoCount(); index++)
                        {
                                AwardInfo info = AwardInfo.GetInfo(index);

                                if (textWidget.ComposedText == LOC.Instance[info.Title])
                                {
                                        _description.ComposedText = string.Format(LOC.Instance["loc_awards_description"],
                                                LOC.Instance[info.Description], LOC.Instance[info.Title], info.Score);
                                        break;
                                }
                        }
                }
        }
}
