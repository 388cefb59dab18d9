/*
 * Runs the level-complete screen, which lives in its own game world loaded from the "complete"
 * level path. Load fetches that world and hooks its Initialized event, where the GUI manager,
 * button handlers, restart screen and live buttons are wired up. Activate must come after that,
 * because it uses the manager to show level stats, push the main and possibly the trial group and
 * play the jingle. Update and Draw then drive that world each frame, the button handlers go on
 * through the loader state or quit to the menu, and Unload disposes the world and drops the GUI
 * references.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein;

namespace Game
{
    public class IngameComplete
    {
        Ingame Owner = null;
        GameWorld _world = null;
        GUIManager _manager = null;
        /// <summary>
        /// Set again by every Activate; an empty value makes OnPushContinue return to the menu
        /// instead of loading a level.
        /// </summary>
        HashString _upcomingLevel = default(HashString);

        GUIScreenRestartLevel _restartScreen = null;
        GUILiveButtons _liveButtons = null;

        public IngameComplete(Ingame owner)
        {
            Owner = owner;
        }

        public void Load(IGameContentManager content)
        {
            _world = content.Load<GameWorld>(GameContentManager.CombineLevelPath("complete"));
            _world.Initialized += OnInitializeGameWorld;

            // Initialize is skipped when the loaded world is the very object the owner already
            // runs; the Initialized handler is attached in both cases.
            if (_world != Owner.World)
            {
                _world.Initialize(Owner.Game, content);
            }
        }

        /// <summary>
        /// The world is disposed only if one is loaded, and it is nulled afterwards, so a second
        /// Unload disposes nothing. The helpers are dropped because they were built on that world's
        /// manager.
        /// </summary>
        public void Unload()
        {
            if (_world != null)
            {
                _world.Dispose();
                _world = null;
            }

            _manager = null;
            _restartScreen = null;
            _liveButtons = null;
        }

        private void OnInitializeGameWorld(object sender, System.EventArgs args)
        {
            IPaintPassableGameObject passable = null;

            // correctly sorted top and bottom border
            passable = _world.FindByUID("border.top") as IPaintPassableGameObject;
            if (passable != null)
            {
                passable.Pass = PaintPass.Hud;
            }
            passable = _world.FindByUID("border.bottom") as IPaintPassableGameObject;
            if (passable != null)
            {
                passable.Pass = PaintPass.Hud;
            }

            // The level must contain a GUIManager with UID "guimanager", since the cast gives null
            // otherwise and the calls below would throw.
            _manager = _world.FindByUID("guimanager") as GUIManager;

            _manager.ConnectPush(new HashString("main.continue"), OnPushContinue);
            _manager.ConnectPush(new HashString("quit.yes"), OnPushQuit);
            _manager.ConnectPush(new HashString("trial.quit"), OnPushQuit);
            // The trial group gets only an update callback, and that callback removes the group
            // once trial mode ends.
            _manager.Connect(new HashString("trial"), null, null, OnUpdateTrial);

            // restart screen
            _restartScreen = new GUIScreenRestartLevel(_manager, "restart");

            // update continue to story button
            GUIWidget continueButton = _manager.GetWidget(new HashString("main.continue"));
            if (continueButton != null)
            {
                // Continue can only be clicked in story mode; every other mode leaves the button
                // disabled.
                continueButton.Enabled = (Owner.Game.GameStatistic.GameMode == GameMode.Story);
            }

            // configure live buttons
            _liveButtons = new GUILiveButtons(_manager);
            _liveButtons.AddShareScoreButton(new HashString("main.sharescore"));
            _liveButtons.AddBuyButton(new HashString("main.buy"));
            _liveButtons.AddBuyButton(new HashString("trial.buy"));
        }

        public void Activate(object data)
        {
            // check upcoming level
            _upcomingLevel = HashString.Empty;
            // Any other data, null included, leaves the upcoming level empty.
            if (data is HashString)
            {
                _upcomingLevel = (HashString)data;
            }

            // Update all Helpers in Main Screen
            GUIHelperLevelStats LevelStatsHelper = new GUIHelperLevelStats(
                _manager,
                Owner.Game.GameWorldInfoCollection[Owner.Game.GameStatistic.World.UID],
                Owner.Game.GameStatistic.World);

            LevelStatsHelper.Update(null, "main");

            //make sure the camera has the right position for animations
            _world.Camera.SetPosition(Vector2.Zero);

            // Push the initial group
            _manager.Reset();

            _manager.PushGroup(new HashString("main"));
            // The trial group is stacked over main only in trial mode from level number 2 on; with
            // LevelNr 1 in trial mode only the main group is shown.
            if (Protein.Singleton<Protein.GuideProxy>.Instance.IsTrialMode && Owner.Game.GameStatistic.WorldInfo.LevelNr >= 2) _manager.PushGroup(new HashString("trial"));

            // stop ingame sounds
            Owner.StopSounds();
            _world.Sounds.Play(new HashString("completed_jingle"));
        }

        public void Deactivate()
        {
            System.GC.Collect();
        }

        public void Update(GameTime gameTime)
        {
            _liveButtons.Update(gameTime);
            _world.Update(gameTime);
        }

        public void Draw()
        {
            // Every listed pass gets the same camera view matrix, and particles are sent to the
            // background particle pass before the world is drawn.
            _world.ApplyPainterSettings();
            Painter.SetViewMatrix(PaintPass.ParallaxBackground, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Invisible, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Boxes, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.BreakBoxes, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.BreakRidges, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.ForegroundDecosRidges, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.BackgroundParticles, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.ForegroundParticles, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Hud, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.HudParticles, _world.Camera.ViewMatrix);
            _world.Particles.PassOverwrite = PaintPass.BackgroundParticles;
            _world.Draw();
        }

        private void OnPushContinue(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            LoaderData loaderdata = new LoaderData();
            // An empty upcoming level loads "menu" as SuccessMenu, and a named level loads as
            // IngameLevel; a level that is itself named "menu" is also treated as the success
            // menu.
            loaderdata.FileName = HashString.IsNullOrEmpty(_upcomingLevel) ? new HashString("menu") : _upcomingLevel;
            loaderdata.Part = (loaderdata.FileName == new HashString("menu")) ? LoaderData.GamePart.SuccessMenu : LoaderData.GamePart.IngameLevel;

            Protein.IGameStateService gameStateService = (Protein.IGameStateService)Owner.Game.Services.GetService(typeof(Protein.IGameStateService));
            gameStateService.Switch(new HashString("loader"), loaderdata, null, 
                Protein.GameStateTransitionPreset.CreateSlowFadeIn(Owner.Game.GraphicsDevice), 
                Protein.GameStateTransitionPreset.CreateSlowFadeOut(Owner.Game.GraphicsDevice));
        }

        private void OnPushQuit(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            Owner.QuitToMenu();
        }

        /// <summary>
        /// Serves as the trial group's update callback, and once trial mode is off it pops a group
        /// from the manager.
        /// </summary>
        private void OnUpdateTrial(GUIGroup sender, GameTime gameTime)
        {
            if (!Protein.Singleton<Protein.GuideProxy>.Instance.IsTrialMode)
            {
                _manager.PopGroup();
            }
        }
    }
}
