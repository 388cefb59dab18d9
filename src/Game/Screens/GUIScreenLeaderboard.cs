/*
 * Drives a paged leaderboard screen with ten rows bound to widgets named after the screen, plus
 * buttons to change leaderboard, page, friends or global view, score filter, jump to the local
 * player's page, or open a statistic sub-screen. OnActivate must run first: it checks trial mode
 * and leaderboard permission, looks up the statistic service, begins the leaderboard if needed,
 * restarts the timers and loads board 0, page 0. Every navigation handler follows the same path:
 * it adjusts _leaderboardNr, _pageNr, _friendsOnly or _filter, calls FetchData to refill _entries
 * from the service, then calls UpdatePage to copy one page slice into the rows and set the title
 * and button states. A per-frame update handler refreshes the send/receive status, begins a
 * stopped leaderboard again and starts a savegame, each on its own timer.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using DalriNo;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;


namespace Game
{
        public class GUIScreenLeaderboard
        {
                /// <summary>
                /// Rows per page; the constructor binds this many row elements and UpdatePage
                /// slices _entries in steps of this size.
                /// </summary>
                private const int PageSize = 10;

                private GUIManager _manager;
                private string _groupName;

                /// <summary>
                /// Index into the service's WorldInfos; OnPrev and OnNext keep it between 0 and the
                /// last world index.
                /// </summary>
                private int _leaderboardNr;
                /// <summary>
                /// Zero-based page within _entries; page n shows entries n*PageSize up to
                /// n*PageSize+9.
                /// </summary>
                private int _pageNr;
                private bool _friendsOnly;

                private GUIWidget _upWidget;
                private GUIWidget _downWidget;
                private GUIWidget _emptyWidget;
                private GUIWidget _prevWidget;
                private GUIWidget _nextWidget;
                private GUITextWidget _levelWidget;

                private GUIWidget _friendsWidget;
                private GUIWidget _globalWidget;

                /// <summary>
                /// Only set in OnActivate; handlers that check it for null return early before
                /// activation or when no statistic service is registered.
                /// </summary>
                private IGameStatisticService _statsService;

                /// <summary>
                /// One Element per visible row, in row order, so _elements[i] displays _page[i].
                /// </summary>
                private List<Element> _elements = new List<Element>();
                /// <summary>
                /// Buffer for the page on screen, cleared and refilled by each UpdatePage call.
                /// </summary>
                private TopScoreEntry[] _page = new TopScoreEntry[PageSize];
                /// <summary>
                /// These stopwatches are only started by the Restart calls in OnActivate; until
                /// then their elapsed time stays zero, so none of the timed work in OnUpdate fires.
                /// </summary>
                private Stopwatch _autosaveTimer = new Stopwatch();
                private Stopwatch _autoReconnectTimer = new Stopwatch();

                private GUITextWidget _statusWidget;
                private GUITextWidget _statsWidget;
                private Stopwatch _statusTimer = new Stopwatch();
                /// <summary>
                /// Full list for the current board, view and filter, refilled by FetchData; 500 is
                /// only the initial capacity.
                /// </summary>
                private List<TopScoreEntry> _entries = new List<TopScoreEntry>(500);


                private TopScoreFilter _filter;
                private GUIScreenLeaderboardStatistic _statistic;



                /// <summary>
                /// Styles that Highlight applies to a row's text cells: the first for the local
                /// player's entry, the second for every other filled row.
                /// </summary>
                private static readonly HashString HighlightStyle = "leaderboard_highlight";
                private static readonly HashString EnabledStyle = "leaderboard_enabled";


                /// <summary>
                /// Looks up row and button widgets by names built from screenName, such as
                /// "screen.rank1" to "screen.rank10", and connects push and update handlers; no
                /// leaderboard data is read until OnActivate.
                /// </summary>
                public GUIScreenLeaderboard(GUIManager manager, string screenName)
                {
                        _manager = manager;
                        _groupName = screenName;


                        _statistic = new GUIScreenLeaderboardStatistic(manager, screenName + "stats");


                        for (int index = 0; index < PageSize; index++)
                        {
                                Element element = new Element();
                                // Widget names are one-based, so row index 0 binds the widgets
                                // with suffix 1.
                                int rowIndex = 1 + index;

                                element.Rank = manager.GetWidget(string.Format("{0}.rank{1}", screenName, rowIndex)) as GUITextWidget;
                                element.Name = manager.GetWidget(string.Format("{0}.name{1}", screenName, rowIndex)) as GUITextWidget;
                                element.Time = manager.GetWidget(string.Format("{0}.time{1}", screenName, rowIndex)) as GUITextWidget;
                                element.Difficulty = manager.GetWidget(string.Format("{0}.difficulty{1}", screenName, rowIndex)) as GUITextWidget;
                                element.Row = manager.GetWidget(string.Format("{0}.row{1}", screenName, rowIndex));

                                _elements.Add(element);
                        }

                        _levelWidget = manager.GetWidget<GUITextWidget>(string.Format("{0}.level", screenName));

                        // Navigation buttons are kept as fields because UpdatePage sets their
                        // Enabled state after every page change.
                        _upWidget = manager.GetWidget(string.Format("{0}.up", screenName));
                        {
                                var push = new GUIWidgetClickDelegate(OnUp);
                                manager.ConnectPush(_upWidget.UID, push);
                        }

                        _downWidget = manager.GetWidget(string.Format("{0}.down", screenName));
                        {
                                var push = new GUIWidgetClickDelegate(OnDown);
                                manager.ConnectPush(_downWidget.UID, push);
                        }

                        _emptyWidget = manager.GetWidget(string.Format("{0}.empty", screenName));

                        _prevWidget = manager.GetWidget(string.Format("{0}.prev", screenName));
                        {
                                var push = new GUIWidgetClickDelegate(OnPrev);
                                manager.ConnectPush(_prevWidget.UID, push);
                        }

                        _nextWidget = manager.GetWidget(string.Format("{0}.next", screenName));
                        {
                                var push = new GUIWidgetClickDelegate(OnNext);
                                manager.ConnectPush(_nextWidget.UID, push);
                        }

                        {
                                // The my-rank, filter and stats buttons are connected by widget
                                // name rather than UID.
                                var push = new GUIWidgetClickDelegate(OnMyRank);
                                manager.ConnectPush(string.Format("{0}.myrank", screenName), push);
                        }

                        _friendsWidget = manager.GetWidget(string.Format("{0}.friends", screenName));
                        {
                                var push = new GUIWidgetClickDelegate(OnFriends);
                                manager.ConnectPush(_friendsWidget.UID, push);
                        }

                        _globalWidget = manager.GetWidget(string.Format("{0}.global", screenName));
                        {
                                var push = new GUIWidgetClickDelegate(OnGlobal);
                                manager.ConnectPush(_globalWidget.UID, push);
                        }

                        _statusWidget = manager.GetWidget(string.Format("{0}.status", screenName)) as GUITextWidget;
                        _statsWidget = manager.GetWidget(string.Format("{0}.stats", screenName)) as GUITextWidget;
                        // The stats button may be absent; when present it starts disabled, and
                        // OnUpdate enables it once the statistic screen reports Available.
                        if (null != _statsWidget)
                        {
                                _statsWidget.Enabled = false;
                        }

                        {
                                // The unnumbered ".difficulty" widget drives OnFilter; the
                                // numbered ".difficultyN" widgets are the row cells bound above.
                                var push = new GUIWidgetClickDelegate(OnFilter);
                                manager.ConnectPush(string.Format("{0}.difficulty", screenName), push);
                        }
                        {
                                var push = new GUIWidgetClickDelegate(OnStats);
                                manager.ConnectPush(string.Format("{0}.stats", screenName), push);
                        }

                        // OnUpdate is connected to the screen's group; the status, reconnect and
                        // autosave checks are polled from there.
                        _manager.ConnectUpdate(_groupName, OnUpdate);

                        InitDebugInput();
                }

                private void InitDebugInput()
                {
                }


                /// <summary>
                /// Gamertag of the pad mapped to logical player one; UpdatePage compares it against
                /// each row to pick the highlighted entry.
                /// </summary>
                private string MyGamertag
                {
                        get
                        {
                                var network = Singleton<GuideProxy>.Instance;
                                var handler = Singleton<LogicalPlayerHandler>.Instance;
                                return network.GetGamertag(handler[LogicalPlayerIndex.One]);
                        }
                }



                /// <summary>
                /// Each call first re-reads the statistic screen's availability, then runs the
                /// timed checks, each of which acts only when its stopwatch passes its threshold.
                /// </summary>
                private void OnUpdate(GUIGroup sender, GameTime gameTime)
                {
                        if (null != _statsWidget)
                        {
                                _statsWidget.Enabled = GUIScreenLeaderboardStatistic.Available;
                        }

                        UpdateStatus(gameTime);
                        UpdateReconnect(gameTime);
                        UpdateAutosave(gameTime);
                        UpdateDebugInput(gameTime);
                }

                private void UpdateStatus(GameTime gameTime)
                {
                        // Polls the service about once per second instead of every frame; sending
                        // takes precedence over receiving when both are true, and the widget is
                        // hidden when neither is.
                        if (_statusTimer.ElapsedMilliseconds > 1000)
                        {
                                _statusTimer.Restart();

                                bool isSending, isReceiving;
                                _statsService.GameStatistic.GetLeaderboardStatus(out isSending, out isReceiving);

                                if (isSending)
                                {
                                        _statusWidget.ComposedText = LOC.Instance["loc_leaderboard_sending"];
                                }
                                else if (isReceiving)
                                {
                                        _statusWidget.ComposedText = LOC.Instance["loc_leaderboard_receiving"];
                                }
                                else
                                {
                                        _statusWidget.ComposedText = null;
                                }

                                _statusWidget.Enabled = isSending || isReceiving;
                        }
                }

                private void UpdateAutosave(GameTime gameTime)
                {
                        // 15 minutes. The timer restarts whether or not a save is started, so a
                        // busy or unready savegame skips this round and waits another full
                        // interval.
                        if (_autosaveTimer.ElapsedMilliseconds >= 900000 /*15min*/)
                        {
                                _autosaveTimer.Restart();

                                if (Singleton<Savegame>.Instance.IsReady
                                        && (!Singleton<Savegame>.Instance.IsBusy))
                                {
                                        Singleton<Savegame>.Instance.SaveAsync(null);
                                }
                        }
                }

                private void UpdateReconnect(GameTime gameTime)
                {
                        // Every 5 minutes, begins the leaderboard again if the service reports it
                        // is not running; the timer restarts either way.
                        if (_autoReconnectTimer.ElapsedMilliseconds >= 300000 /*5min*/)
                        {
                                _autoReconnectTimer.Restart();

                                if (false == _statsService.GameStatistic.IsLeaderboardRunning)
                                {
                                        _statsService.GameStatistic.BeginLeaderboard();
                                }
                        }
                }

                private void UpdateDebugInput(GameTime gameTime)
                {
                }



                /// <summary>
                /// Refills _entries for the current board, view and filter for the gamer on logical
                /// player one. It returns the page holding that gamer's entry, which OnMyRank
                /// treats as not found when negative. It changes neither _pageNr nor the rows, so
                /// callers follow it with UpdatePage.
                /// </summary>
                private int FetchData()
                {
                        SignedInGamer gamer = Singleton<GuideProxy>.Instance.GetGamer(Singleton<LogicalPlayerHandler>.Instance[LogicalPlayerIndex.One]);

                        // Cleared first because the same list instance is handed to GetList on
                        // every fetch.
                        _entries.Clear();
                        int myPage = _statsService.GameStatistic.Leaderboards.GetList(_leaderboardNr, gamer, _friendsOnly, this._filter, _entries);

                        return myPage;
                }

                private void OnStats(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        // The statistic screen is told which board is selected here before it
                        // activates.
                        _statistic.LevelNr = _leaderboardNr;
                        _statistic.OnActivate(sender, ref args);
                }

                private void OnFilter(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        _pageNr = 0;
                        // Steps through filter values 0 to Max-1 and wraps around; if Max were 3,
                        // successive presses give 0, 1, 2, 0. The page returns to 0 since the
                        // filtered list has a different length.
                        _filter = (TopScoreFilter)(((int)_filter + 1) % (int)TopScoreFilter.Max);
                        FetchData();
                        UpdatePage();
                }

                private void OnFriends(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        _pageNr = 0;
                        // Switching between friends and global always returns to the first page
                        // and refetches.
                        _friendsOnly = true;
                        FetchData();
                        UpdatePage();
                }

                private void OnGlobal(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        _pageNr = 0;
                        _friendsOnly = false;
                        FetchData();
                        UpdatePage();
                }

                private void OnPrev(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        // At the first board the index is clamped back to 0 and the page is kept;
                        // only an actual change of board resets the page. The data is refetched in
                        // both cases.
                        _leaderboardNr--;
                        if (_leaderboardNr < 0)
                        {
                                _leaderboardNr = 0;
                        }
                        else
                        {
                                _pageNr = 0;
                        }

                        FetchData();
                        UpdatePage();
                }

                private void OnNext(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        // Returns before activation or without a service, because the upper bound
                        // comes from the service's WorldInfos.
                        if ( null == _statsService )
                        {
                                return;
                        }

                        _leaderboardNr++;
                        // Clamps to the last world: with 4 worlds and index 3, pressing next gives
                        // 4, which is clamped back to 3, and the page is kept.
                        if (_leaderboardNr >= _statsService.GameStatistic.WorldInfos.Count)
                        {
                                _leaderboardNr = _statsService.GameStatistic.WorldInfos.Count - 1;
                        }
                        else
                        {
                                _pageNr = 0;
                        }

                        FetchData();
                        UpdatePage();
                }

                private void OnMyRank(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        if ( null == _statsService )
                        {
                                return;
                        }

                        // Refetches and jumps to the returned page; a negative page sends the push
                        // to the "not found" group and leaves _pageNr unchanged.
                        int pageNr = FetchData();
                        if (pageNr < 0)
                        {
                                args.TargetGroup = "leaderboardMyRankNotFound";
                                return;
                        }


                        _pageNr = pageNr;
                        UpdatePage();
                }

                private void OnUp(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        // No bounds check here; UpdatePage sets the up button's Enabled from
                        // _pageNr > 0, and its slice loop stops at any position outside _entries.
                        _pageNr--;
                        UpdatePage();
                }

                private void OnDown(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        // No bounds check here; UpdatePage enables the down button only while
                        // entries remain past the current page.
                        _pageNr++;
                        UpdatePage();
                }

                /// <summary>
                /// Copies one page of _entries into _page and the rows, then sets the title and
                /// button states. Example: with _pageNr 2 and 25 entries, entries 20 to 24 go into
                /// slots 0 to 4, the loop stops at 25, and rows 5 to 9 are blanked; up is enabled
                /// because 2 &gt; 0, and down is not because 3 * 10 = 30 is not below 25.
                /// </summary>
                private void UpdatePage()
                {
                        if ( null == _statsService )
                        {
                                return;
                        }

                        // Cleared first so that slots past the end of _entries hold default
                        // entries rather than the previous page's data.
                        Array.Clear( _page, 0, _page.Length );

                        for ( int index = 0; index < _page.Length; index++)
                        {
                                int lbpos = index + (_pageNr * PageSize);

                                // Also stops on a negative position, which a page number below
                                // zero produces.
                                if (lbpos < 0 || lbpos >= _entries.Count)
                                {
                                        break;
                                }

                                _page[index] = _entries[lbpos];
                        }


                        // Built once per call and compared by reference against each row's
                        // gamertag.
                        Gamertag localtag = new Gamertag(MyGamertag);

                        for (int index = 0; index < _elements.Count; index++ )
                        {
                                Element element = _elements[index];

                                // A slot without a valid entry blanks and disables its row and
                                // skips highlighting.
                                if ( false == _page[index].Valid )
                                {
                                        element.Clear();
                                        continue;
                                }

                                element.Assign(_page[index]);

                                // Only the local player's entry gets the highlight style. Every
                                // other filled row gets the plain style, which also resets a row
                                // that was highlighted on an earlier page.
                                bool highlight = localtag.Equals(ref _page[index].Gamertag);
                                element.Highlight( highlight );
                        }

                        // Fills the friends or global title format with the localized world name
                        // and the total entry count, not the page count.
                        _levelWidget.ComposedText = string.Format( (_friendsOnly) ? LOC.Instance["loc_leaderboard_title_friends"] : LOC.Instance["loc_leaderboard_title_global"],
                                LOC.Instance[_statsService.GameStatistic.WorldInfos[_leaderboardNr].Name], _entries.Count );
                        _upWidget.Enabled = _pageNr > 0;
                        // Down stays enabled while entries remain past this page: with 10 rows and
                        // 11 entries, page 0 gives 10 < 11 (enabled) and page 1 gives 20 < 11
                        // (disabled).
                        _downWidget.Enabled = (1 + _pageNr) * _elements.Count < _entries.Count;
                        _emptyWidget.Enabled = _entries.Count == 0;

                        // The button for the view already shown is disabled and the other one is
                        // enabled.
                        _friendsWidget.Enabled = !_friendsOnly;
                        _globalWidget.Enabled = _friendsOnly;
                }

                /// <summary>
                /// Entry point when the screen opens. Trial mode, or a player not allowed to use
                /// leaderboards, redirects the push to an info group and returns before any state
                /// is touched.
                /// </summary>
                public void OnActivate(GUIWidget sender, ref GUIWidgetClickEventArgs args)
                {
                        if (Singleton<GuideProxy>.Instance.IsTrialMode)
                        {
                                args.TargetGroup = "leaderboardtrial";
                                return;
                        }

                        PlayerIndex playerIndex = Singleton<LogicalPlayerHandler>.Instance[LogicalPlayerIndex.One];
                        if (false == Singleton<GuideProxy>.Instance.AllowLeaderboard(playerIndex))
                        {
                                args.TargetGroup = "leaderboarderror";
                                return;
                        }

                        // Looked up again on every activation; when found, the leaderboard is
                        // begun unless it is already running.
                        _statsService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
                        if (null != _statsService)
                        {
                                if (false == _statsService.GameStatistic.IsLeaderboardRunning)
                                {
                                        _statsService.GameStatistic.BeginLeaderboard();
                                }
                        }

                        // All three timers count from the moment the screen opens; the status text
                        // is reset and hidden until the first poll about a second later.
                        _autosaveTimer.Restart();
                        _autoReconnectTimer.Restart();
                        _statusTimer.Restart();
                        _statusWidget.ComposedText = null;
                        _statusWidget.Enabled = false;

                        // Each activation starts at the first board and page; the friends/global
                        // view and the filter keep their previous values.
                        _pageNr = 0;
                        _leaderboardNr = 0;
                        FetchData();
                        UpdatePage();
                }





                /// <summary>
                /// One leaderboard row: four text cells plus an optional row widget whose Enabled
                /// state shows whether the row is filled.
                /// </summary>
                private class Element
                {
                        public GUITextWidget Rank;
                        public GUITextWidget Name;
                        public GUITextWidget Time;
                        public GUITextWidget Difficulty;
                        public GUIWidget Row;


                        /// <summary>
                        /// Blanks all four cells; Row is optional and is only disabled when it is
                        /// bound.
                        /// </summary>
                        public void Clear()
                        {
                                Rank.ComposedText = string.Empty;
                                Name.ComposedText = string.Empty;
                                Time.ComposedText = string.Empty;
                                Difficulty.ComposedText = string.Empty;
                                if (null != Row)
                                {
                                        Row.Enabled = false;
                                }
                        }

                        public void Assign(TopScoreEntry data)
                        {
                                // Rank shows the entry's RankAtLastPageFill; completion time is
                                // cast to int and formatted by GameTimeHelper.
                                Rank.ComposedText = string.Format("{0}", data.RankAtLastPageFill);
                                Name.ComposedText = string.Format("{0}", data.Gamertag);
                                Time.ComposedText = GameTimeHelper.ToPrettyString((int)data.CompletionTime);

                                // A difficulty value other than Easy, Normal or Hard leaves the
                                // cell's previous text in place.
                                switch (data.Difficulty)
                                {
                                case (int)GameDifficulty.Easy:
                                        Difficulty.ComposedText = LOC.Instance["loc_difficulty_easy"];
                                        break;

                                case (int)GameDifficulty.Normal:
                                        Difficulty.ComposedText = LOC.Instance["loc_difficulty_normal"];
                                        break;

                                case (int)GameDifficulty.Hard:
                                        Difficulty.ComposedText = LOC.Instance["loc_difficulty_hard"];
                                        break;
                                }

                                if (null != Row)
                                {
                                        Row.Enabled = true;
                                }
                        }

                        /// <summary>
                        /// Applies the same enable style to all four cells of the row.
                        /// </summary>
                        public void Highlight(bool highlight)
                        {
                                var style = highlight ? HighlightStyle : EnabledStyle;
                                this.Rank.EnableStyle = style;
                                this.Name.EnableStyle = style;
                                this.Time.EnableStyle = style;
                                this.Difficulty.EnableStyle = style;
                        }
                }
        }
}
