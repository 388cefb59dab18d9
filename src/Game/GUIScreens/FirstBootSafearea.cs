/*
 * Lets the player adjust the screen safe area on a first-boot screen and keeps the game
 * configuration in step with it. The constructor hooks the screen's show/hide event and finds the
 * int widget named after the screen plus ".adjust". Activate copies the stored value into that
 * widget. While the screen is shown, each widget change is written to the configuration and
 * applied at once. On hide, the first-boot flag is cleared and, if requested and not in trial
 * mode, the savegame is written.
 */
using Microsoft.Xna.Framework;
using Protein;
using Protein.Effects;

namespace Game {

    public class FirstBootSafearea
    {
        private GUIManager _manager;
        private GUIIntValueWidget _safeAreaWidget;
        /// <summary>
        /// When true, hiding the screen starts an asynchronous save, except in trial mode.
        /// </summary>
        private bool _saveOnLeave;

        public FirstBootSafearea(GUIManager manager, string screenName, bool saveOnLeave)
        {
            _manager = manager;
            _manager.Connect((HashString)screenName, OnShowSettings, null, null);
            // May be null if the screen has no such widget; every use below checks for that.
            _safeAreaWidget = _manager.GetWidget((HashString)(screenName + ".adjust")) as GUIIntValueWidget;
            _saveOnLeave = saveOnLeave;
        }

        public void Activate()
        {
            var gameStatisticService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            GameStatistic.Configuration configuration = gameStatisticService.GameStatistic.Config;

            if (_safeAreaWidget != null)
            {
                // Shows the stored value before any change handler is attached, so setting it here
                // is not written back.
                _safeAreaWidget.Value = configuration.SafeAreaValue;
            }
        }

        private void OnShowSettings(GUIGroup sender, bool show)
        {
            var gameStatisticService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            GameStatistic.Configuration configuration = gameStatisticService.GameStatistic.Config;
            
            if (!show && _saveOnLeave && !GuideProxy.Instance.IsTrialMode)
            {
                Savegame.Instance.SaveAsync(null);
            }

            // Subscribing on show and unsubscribing on hide keeps value changes live only while
            // the screen is visible.
            if (show && _safeAreaWidget != null)
            {
                _safeAreaWidget.OnValueChange += OnChangeSettings;
            }

            if (!show)
            {
                // Cleared on every hide, whether or not the value was changed.
                configuration.FirstBoot = false;

                if (_safeAreaWidget != null)
                {
                    _safeAreaWidget.OnValueChange -= OnChangeSettings;
                }
            }
        }

        private void OnChangeSettings(GUIIntValueWidget sender)
        {
            var gameStatisticService = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            GameStatistic.Configuration configuration = gameStatisticService.GameStatistic.Config;

            if (_safeAreaWidget != null)
            {
                configuration.SafeAreaValue = _safeAreaWidget.Value;
            }

            // The configuration is applied to the game on every change, not only when the screen
            // is left.
            configuration.Apply(_manager.Game);
        }
    }
}
