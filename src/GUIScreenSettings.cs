/*
 * Binds a settings screen's value widgets to the shared game configuration. Activate snapshots the
 * configuration into _configBackup and loads its values into the widgets. While the screen is
 * shown, any widget change copies every widget's value back into the configuration and applies it
 * to the game at once. When the screen hides, the change handlers are detached; if saveOnLeave is
 * set and the configuration differs from the snapshot, an asynchronous save starts unless the game
 * is in trial mode. Widgets the screen lacks are skipped at every step.
 */
using System.Linq;
using Protein;

namespace Game
{
    /// <summary>
    /// Helper class: control settings widgets
    /// </summary>
    public class GUIScreenSettings
    {
        private GUIManager _manager;
        private GUIIntValueWidget _soundVolumeWidget;
        private GUIIntValueWidget _musicVolumeWidget;
        private GUIIntValueWidget _vibrationWidget;
        private GUIIntValueWidget _languageWidget;
        private GUIIntValueWidget _safeAreaWidget;
        private GUIIntValueWidget _brightnessWidget;
        private GUIIntValueWidget _ghostWidget;

        /// <summary>
        /// When false, leaving the screen never saves, and changes stay applied only in memory.
        /// </summary>
        private bool _saveOnLeave;

        /// <summary>
        /// Snapshot taken in Activate and compared on hide to decide whether anything changed and
        /// needs saving.
        /// </summary>
        private GameStatistic.Configuration _configBackup = new GameStatistic.Configuration();

        /// <summary>
        /// Constructor with widgets
        /// </summary>
        /// <param name="manager">The manager</param>
        /// <param name="screenName">name of the settings screen</param>
        public GUIScreenSettings(GUIManager manager, string screenName, bool saveOnLeave)
        {
            _manager = manager;

            // Connect to show event
            _manager.Connect(screenName, OnShowSettings);

            // Search for widgets
            _soundVolumeWidget = _manager.GetWidget(string.Format("{0}.soundvolume.value", screenName)) as GUIIntValueWidget;
            _languageWidget = _manager.GetWidget(string.Format("{0}.language.value", screenName)) as GUIIntValueWidget;

            _musicVolumeWidget = _manager.GetWidget(string.Format("{0}.musicvolume.value", screenName)) as GUIIntValueWidget;

            _vibrationWidget = _manager.GetWidget(string.Format("{0}.vibration.value", screenName)) as GUIIntValueWidget;
            if (_vibrationWidget != null)
            {
                // These vibration handlers are attached once and stay attached. Focusing plays a
                // sample vibration and unfocusing stops it. A value change replays the sample only
                // while the group is fully visible, so a value set while it is hidden or still
                // fading in plays nothing.
                _vibrationWidget.OnFocus += sender => sender.World.Vibrations.Play("vibration_enabled");
                _vibrationWidget.OnUnfocus += sender => sender.World.Vibrations.Reset();
                _vibrationWidget.OnValueChange += sender =>
                {
                    if (sender.Group.Visibility >= 1.0f)
                    {
                        sender.World.Vibrations.Reset();
                        sender.World.Vibrations.Play("vibration_enabled");
                    }
                };
            }

            _safeAreaWidget = _manager.GetWidget(string.Format("{0}.safearea.value", screenName)) as GUIIntValueWidget;

            _brightnessWidget = _manager.GetWidget(string.Format("{0}.brightness.value", screenName)) as GUIIntValueWidget;

            _ghostWidget = _manager.GetWidget(string.Format("{0}.ghost.value", screenName)) as GUIIntValueWidget;

            _saveOnLeave = saveOnLeave;
        }

        /// <summary>
        /// Apply game configuration immedately to the widgets
        /// </summary>
        public void Activate()
        {
            var statistic = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            GameStatistic.Configuration config = statistic.GameStatistic.Config;

            // The backup is taken before the widgets are filled, so it reflects the configuration
            // as it was when the screen opened.
            config.CopyTo(_configBackup);

            if (_soundVolumeWidget != null)
                _soundVolumeWidget.Value = config.SoundVolume;

            if (_musicVolumeWidget != null)
                _musicVolumeWidget.Value = config.MusicVolume;

            if (_vibrationWidget != null)
                _vibrationWidget.Value = config.VibrationIntensity;

            if (_languageWidget != null)
            {
                int v = -1;
                // Maps the language to its entry's index in the widget's list of text keys. EN and
                // any unlisted language share one case, and a key missing from the list gives -1,
                // which falls back to entry 0.
                switch (config.Language)
                {
                    case LOC.LanguageId.EN:
                    default:
                        v = _languageWidget.TextValues.IndexOf("loc_language_en");
                        break;
                    case LOC.LanguageId.DE:
                        v = _languageWidget.TextValues.IndexOf("loc_language_de");
                        break;
                    case LOC.LanguageId.IT:
                        v = _languageWidget.TextValues.IndexOf("loc_language_it");
                        break;
                    case LOC.LanguageId.FR:
                        v = _languageWidget.TextValues.IndexOf("loc_language_fr");
                        break;
                    case LOC.LanguageId.ES:
                        v = _languageWidget.TextValues.IndexOf("loc_language_es");
                        break;
                }

                _languageWidget.Value = v != -1 ? v : 0;
            }

            if (_safeAreaWidget != null)
                _safeAreaWidget.Value = config.SafeAreaValue;

            if (_brightnessWidget != null)
                _brightnessWidget.Value = config.Brightness;

            if (_ghostWidget != null)
                _ghostWidget.Value = config.ShowGhost ? 1 : 0;
        }

        /// <summary>
        /// Dis-/Connect from and to events, set and save settings
        /// </summary>
        private void OnShowSettings(GUIGroup sender, bool show)
        {
            // The save check runs before the handlers are detached. An unchanged configuration
            // writes nothing.
            if (!show && _saveOnLeave)
            {
                var statistic = _manager.Game.Services.GetService(typeof (IGameStatisticService)) as IGameStatisticService;
                GameStatistic.Configuration config = statistic.GameStatistic.Config;

                var equal = _configBackup.Equals(config);
                if (!equal)
                {
                    if (!GuideProxy.Instance.IsTrialMode)
                        Savegame.Instance.SaveAsync();
                }
            }

            if (show)
            {
                // Each show adds one subscription and each hide removes one, so matched show and
                // hide pairs keep exactly one OnChangeSettings handler per widget.
                if (_soundVolumeWidget != null)
                    _soundVolumeWidget.OnValueChange += OnChangeSettings;

                if (_musicVolumeWidget != null)
                    _musicVolumeWidget.OnValueChange += OnChangeSettings;
                
                if (_vibrationWidget != null)
                    _vibrationWidget.OnValueChange += OnChangeSettings;
                
                if (_languageWidget != null)
                    _languageWidget.OnValueChange += OnChangeSettings;
                
                if (_safeAreaWidget != null)
                    _safeAreaWidget.OnValueChange += OnChangeSettings;
                
                if (_brightnessWidget != null)
                    _brightnessWidget.OnValueChange += OnChangeSettings;

                if (_ghostWidget != null)
                    _ghostWidget.OnValueChange += OnChangeSettings;
            }

            if (!show)
            {
                if (_soundVolumeWidget != null)
                    _soundVolumeWidget.OnValueChange -= OnChangeSettings;

                if (_musicVolumeWidget != null)
                    _musicVolumeWidget.OnValueChange -= OnChangeSettings;
                
                if (_vibrationWidget != null)
                    _vibrationWidget.OnValueChange -= OnChangeSettings;
                
                if (_languageWidget != null)
                    _languageWidget.OnValueChange -= OnChangeSettings;
                
                if (_safeAreaWidget != null)
                    _safeAreaWidget.OnValueChange -= OnChangeSettings;
                
                if (_brightnessWidget != null)
                    _brightnessWidget.OnValueChange -= OnChangeSettings;

                if (_ghostWidget != null)
                    _ghostWidget.OnValueChange -= OnChangeSettings;
            }
        }

        /// <summary>
        /// Read settings and apply them to the game
        /// </summary>
        private void OnChangeSettings(GUIIntValueWidget sender)
        {
            // Every widget is read, not only the sender, so the configuration always mirrors the
            // whole screen after any single change.
            var statistic = _manager.Game.Services.GetService(typeof(IGameStatisticService)) as IGameStatisticService;
            GameStatistic.Configuration config = statistic.GameStatistic.Config;

            // Pull from widgets
            if (_soundVolumeWidget != null)
                config.SoundVolume = _soundVolumeWidget.Value;

            if (_musicVolumeWidget != null)
                config.MusicVolume = _musicVolumeWidget.Value;

            if (_vibrationWidget != null)
                config.VibrationIntensity = _vibrationWidget.Value;

            if (_languageWidget != null)
            {
                // Reverse of the mapping in Activate: the selected text key picks the language,
                // and an unknown key leaves EN.
                var s = _languageWidget.TextValues[_languageWidget.Value];
                var c = LOC.LanguageId.EN;
                
                if (s == "loc_language_en") c = LOC.LanguageId.EN;
                if (s == "loc_language_fr") c = LOC.LanguageId.FR;
                if (s == "loc_language_it") c = LOC.LanguageId.IT;
                if (s == "loc_language_de") c = LOC.LanguageId.DE;
                if (s == "loc_language_es") c = LOC.LanguageId.ES;

                config.Language = c;
            }


            if (_safeAreaWidget != null)
                config.SafeAreaValue = _safeAreaWidget.Value;

            if (_brightnessWidget != null)
                config.Brightness = _brightnessWidget.Value;

            // Any nonzero value turns the ghost on.
            if (_ghostWidget != null)
                config.ShowGhost = (_ghostWidget.Value == 0) ? false : true;

            // Apply :)
            config.Apply(_manager.Game);
        }
    }
}
