/*
 * Keeps a set of buttons (recommend the game, share a score, buy the game) enabled only when
 * player one may use them, and opens the matching guide UI when one is pushed. Callers register
 * each button by widget id through the Add methods, which hook its push event and keep it in a
 * list. Update must be called each frame to refresh the Enabled state of every registered button.
 * Recommend and share buttons follow the communication privilege; buy buttons follow the purchase
 * privilege and trial mode.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Protein;

namespace Game {

    public class GUILiveButtons
    {
        private GUIManager _manager;
        /// <summary>
        /// Filled only by the Add methods and read each frame by Update; nothing removes entries.
        /// </summary>
        private List<GUIWidget> _recommendButtons;
        private List<GUIWidget> _buyButtons;
        private List<GUIWidget> _shareScoreButtons;

        public GUILiveButtons(GUIManager manager)
        {
            _manager = manager;
            _buyButtons = new List<GUIWidget>();
            _shareScoreButtons = new List<GUIWidget>();
            _recommendButtons = new List<GUIWidget>();
        }

        public void AddRecommendButton(HashString uid)
        {
            // The push handler is hooked at registration, so the button stays wired for the life
            // of this object.
            GUIWidget widget = _manager.GetWidget(uid);
            widget.OnPush += OnPushRecommendGame;
            _recommendButtons.Add(widget);
        }

        public void AddShareScoreButton(HashString uid)
        {
            GUIWidget widget = _manager.GetWidget(uid);
            widget.OnPush += OnPushSendScore;
            _shareScoreButtons.Add(widget);
        }

        public void AddBuyButton(HashString uid)
        {
            GUIWidget widget = _manager.GetWidget(uid);
            widget.OnPush += OnPushBuyGame;
            _buyButtons.Add(widget);
        }
        
        public void Update(GameTime gameTime)
        {
            if (_recommendButtons.Count > 0)
            {
                // Computed once per frame and shared by all recommend buttons; false whenever no
                // player is active, in which case the privilege check is skipped.
                bool sendenabled = LogicalPlayerHandler.Instance.HasActivePlayer && GuideProxy.Instance.AllowCommunication(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One]);
                for(int i=0; i< _recommendButtons.Count; i++)
                {
                    var b = _recommendButtons[i];
                    if (b != null)
                    {
                        b.Enabled = sendenabled;
                    }
                }
            }

            if (_shareScoreButtons.Count > 0)
            {
                // Same rule as the recommend buttons, since both open the compose-message guide.
                bool sendenabled = LogicalPlayerHandler.Instance.HasActivePlayer && GuideProxy.Instance.AllowCommunication(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One]);
                for (int i = 0; i < _shareScoreButtons.Count; i++)
                {
                    var b = _shareScoreButtons[i];
                    if (b != null)
                    {
                        b.Enabled = sendenabled;
                    }
                }
            }

            if (_buyButtons.Count > 0)
            {
                bool buyenabled = LogicalPlayerHandler.Instance.HasActivePlayer && GuideProxy.Instance.AllowPurchaseContent(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One]);
                // Outside trial mode buy buttons are always disabled, whatever the purchase
                // privilege.
                buyenabled = GuideProxy.Instance.IsTrialMode ? buyenabled : false;
                for (int i = 0; i < _buyButtons.Count; i++)
                {
                    var b = _buyButtons[i];
                    if (b != null)
                    {
                        b.Enabled = buyenabled;
                    }
                }
            }
        }

        private void OnPushBuyGame(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            // All three handlers act for the controller mapped to logical player one.
            GuideProxy.Instance.ShowMarketplace(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One]);
        }

        private void OnPushRecommendGame(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            // The recommend message is a fixed localized text with no values filled in.
            var recommendtext = LOC.Instance["loc_recommend_game_message"];
            GuideProxy.Instance.ShowComposeMessage(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One], recommendtext);
        }

        private void OnPushSendScore(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            var gameStatisticService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            var gameStatisticWorld = gameStatisticService.GameStatistic;

            var completetext = GameTimeHelper.ToPrettyString((int)gameStatisticWorld.GameCompletiontime);
            var worldname = LOC.Instance[gameStatisticWorld.WorldInfo.Name];
            // The localized share message receives the localized world name as {0} and the
            // formatted completion time as {1}.
            var sendtext = string.Format(LOC.Instance["loc_share_score_message"], worldname, completetext);
            GuideProxy.Instance.ShowComposeMessage(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One], sendtext);
        }
    }
}
