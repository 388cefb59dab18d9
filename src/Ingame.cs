/*
 * Runs the in-game part of the game by loading one level world, picking the first playable object
 * as Player, and driving named sub-states ("none", "getready", "game", "pause", "complete")
 * through a GameStateHandler. The constructor registers this instance and its ghost as game
 * services and builds every sub-state with a reference back to it. Load must run before Activate,
 * Update and Draw, because they rely on the World, Content and Graphics that Load assigns; Unload
 * releases them again. Restarting, quitting and audio control are exposed as public methods, and
 * each switch can carry a change delegate plus enter and leave transitions.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Protein;
using Protein.Graphics;


namespace Game
{
    public class Ingame : IIngameStateService
    {
        /// <summary>
        /// Holds the registered sub-states; its current name decides IsPaused and which Update and
        /// Draw callbacks run.
        /// </summary>
        private GameStateHandler _stateHandler = new GameStateHandler();
        private IngameGame _gameState;
        private IngameGetReady _getReady;
        private IngamePause _pauseState;
        private IngameComplete _completeState;

        public Game1 Game;
        /// <summary>
        /// Set from the -NoGetReady command-line flag; when false, Activate and RestartLevel go
        /// straight to "game" and skip "getready".
        /// </summary>
        private bool _supportGetReady;

        public GameWorld World;
        public IPlayableGameObject Player { get; set; }
        public GraphicsDevice Graphics;
        public GameServiceContainer Services;
        public GameContentManager Content;
        public SpriteFont2 Font { get; set; }
        public bool IsLoaded { get; set; }
        public IngameGhost Ghost { get; private set; }

        /// <summary>
        /// True in every state other than "game", so "getready", "complete" and "none" also count
        /// as paused.
        /// </summary>
        public bool IsPaused { get { return _stateHandler.Current != "game"; } }

        /// <summary>
        /// Private input scheme that only maps player one's Start button to "start", which
        /// CheckToPause reads.
        /// </summary>
        private InputScheme _input = new InputScheme();

        public Ingame(Game1 game)
        {
            Game = game;
            Game.Services.AddService(typeof (IIngameStateService), this);
            Ghost = new IngameGhost(this);
            Game.Services.AddService(typeof (IGhostService), Ghost);

            // The flag defaults to false, so the get-ready state is used unless -NoGetReady is
            // given.
            _supportGetReady = !Commandline.GetBool("-NoGetReady", false);

            _gameState = new IngameGame(this);
            _getReady = new IngameGetReady(this);
            _pauseState = new IngamePause(this);
            _completeState = new IngameComplete(this);

            // "none" has no callbacks and is the state Deactivate parks the handler in.
            _stateHandler.Register("none", null, null, null, null);
            _stateHandler.Register("game", _gameState.Activate, _gameState.Deactivate, _gameState.Update, _gameState.Draw);
            _stateHandler.Register("getready", _getReady.Activate, _getReady.Deactivate, _getReady.Update, _getReady.Draw);
            _stateHandler.Register("pause", _pauseState.Activate, _pauseState.Deactivate, _pauseState.Update, _pauseState.Draw);
            _stateHandler.Register("complete", _completeState.Activate, _completeState.Deactivate, _completeState.Update, _completeState.Draw);

            _input.Add(new GamePadButtonInputBinding(LogicalPlayerIndex.One, "start", Buttons.Start));
        }

        public void Load(HashString fileName)
        {
            // A new content manager per level, so Unload can release the level's assets by
            // disposing this one object.
            Content = new GameContentManager(Game.Services, "Content");
            Services = Game.Services;
            Graphics = Game.GraphicsDevice;

            Font = Content.Load<SpriteFont2>(GameContentManager.CombineFontPath("font"));
            World = Content.Load<GameWorld>(GameContentManager.CombineLevelPath(fileName));
            // Type names added to the world's IgnoreSerializeObjects list; the HUD and the pooled
            // death type are ones this method itself adds to the world further down.
            World.IgnoreSerializeObjects.Add(typeof (Camera).FullName);
            World.IgnoreSerializeObjects.Add(typeof (Snow).FullName);
            World.IgnoreSerializeObjects.Add(typeof (PlayerShotSimple).FullName);
            World.IgnoreSerializeObjects.Add(typeof (PlayerShotBouncy).FullName);
            World.IgnoreSerializeObjects.Add(typeof (VertexGameObject).FullName);
            World.IgnoreSerializeObjects.Add(typeof (PoolableFallingDeath).FullName);
            World.IgnoreSerializeObjects.Add(typeof (IngameHUD).FullName);

            // Optimizers are registered before World.Initialize further down.
            World.Optimizers.Add(new GenericObjectReplacer());
            World.Optimizers.Add(new GenericDeathReplacer());
            World.Optimizers.Add(new InvisibleBlockReplacer());
            World.Optimizers.Add(new InvisibleDeathReplacer());
            World.Optimizers.Add(new InvisibleWaterReplacer());
            World.Optimizers.Add(new MobilePointLightGameObjectReplacer());
            World.Optimizers.Add(new TriggerObjectGameObjectReplacer());
            World.Optimizers.Add(new GameWorldDrawableObjectsOptimizer());

            // The statistic is started with the world info looked up by this level's file name;
            // RestartLevel later reuses the same WorldInfo.
            Game.GameStatistic.Begin(Game.GameWorldInfoCollection[fileName]);
            Ghost.Begin();

            _pauseState.Load(Content);
            _completeState.Load(Content);
            _getReady.Load(Content);

            // Pre-creates 20 PoolableFallingDeath objects before the world is initialized.
            World.CreatePool(typeof(PoolableFallingDeath), 20);
            World.Add(new IngameHUD());
            World.Initialize(Game, Content);

            // Player is cleared first so a previous level's player never carries over; the loop
            // stops at the first map item whose owner implements IPlayableGameObject and leaves
            // Player null if none does.
            Player = null;
            List<MapLayerEntry<GameObject>> entries = new List<MapLayerEntry<GameObject>>(512);
            World.Map.GetItems(entries);
            for (int i = 0; i < entries.Count; i++)
            {
                if (Player == null)
                {
                    Player = entries[i].Owner as IPlayableGameObject;
                    if (Player != null)
                        break;
                }
            }
            // Has an effect only when both a player and the level-start checkpoint were found.
            SetPlayerAtLevelStart();

            IsLoaded = true;
        }

        public void Unload()
        {
            _pauseState.Unload();
            _completeState.Unload();
            _getReady.Unload();

            Player = null;
            Font = null;
            // World and Content are set to null after disposal, so a second Unload skips them.
            if (World != null)
            {
                World.Dispose();
                World = null;
            }
            if (Content != null)
            {
                Content.Dispose();
                Content = null;
            }
            IsLoaded = false;
        }

        public void Activate(object data)
        {
            // A GamePlaytime below Single.Epsilon means no play time has been counted for the
            // current statistic, so a fresh start shows "getready" while re-entering with time
            // already played goes straight to "game".
            if (_supportGetReady && Game.GameStatistic.GamePlaytime < Single.Epsilon)
            {
                Switch("getready", null, null, null, null);
                return;
            }
            Switch("game", null, null, null, null);
        }

        public void Deactivate()
        {
            // Switches to the callback-free "none" state and ticks the handler once with a default
            // GameTime within this same call.
            _stateHandler.Switch("none");
            _stateHandler.Update(new GameTime());
        }

        public void Update(GameTime gameTime)
        {
            // While an active player exists but is not signed in, a warning message box is
            // requested with a single OK button; its callback leaves the level.
            if (Singleton<LogicalPlayerHandler>.Instance.HasActivePlayer && !Singleton<LogicalPlayerHandler>.Instance.IsActivePlayerSignedIn)
            {
                GuideProxy guideProxy = Singleton<GuideProxy>.Instance;
                string title = Singleton<LOC>.Instance["loc_profile_signedout_title"];
                string text = Singleton<LOC>.Instance["loc_profile_signedout_text"];
                string[] okButton = new[] { Singleton<LOC>.Instance["loc_profile_ok"] };
                guideProxy.BeginShowMessageBox(title, text, okButton, 0, MessageBoxIcon.Warning, OnProfileSignOutMessageBoxInput, this);
            }
            // Input is updated before the state handler so CheckToPause, called from the states,
            // sees this frame's Start click.
            _input.Update(gameTime);
            _stateHandler.Update(gameTime);
        }

        /// <summary>
        /// Reports the sign-out to the game and quits to the menu before ending the message box
        /// with the async result.
        /// </summary>
        private void OnProfileSignOutMessageBoxInput(IAsyncResult result)
        {
            GuideProxy guideProxy = Singleton<GuideProxy>.Instance;
            Game.OnActivePlayerSignedOut();
            QuitToMenu();
            guideProxy.EndShowMessageBox(result);
        }

        public void Draw()
        {
            // View matrices and painter settings are applied before the current sub-state draws,
            // so its drawing uses this frame's camera.
            ApplyGamePassMatrices();
            World.ApplyPainterSettings();
            _stateHandler.Draw();
        }

        public void Switch(HashString targetStateName, object activateData = null, GameStateChangeDelegate changeDelegate = null, IGameStateTransition enterTransition = null, IGameStateTransition leaveTransition = null)
        {
            _stateHandler.Switch(targetStateName, activateData, changeDelegate, enterTransition, leaveTransition);
        }

        public void ApplyGamePassMatrices()
        {
            // Falls back to the identity matrix when no world is loaded; all six world-related
            // passes, including Background, get the same camera view.
            Matrix viewMatrix = World != null ? World.Camera.ViewMatrix : Matrix.Identity;
            Painter.SetViewMatrix(PaintPass.WorldBehindFrame, viewMatrix);
            Painter.SetViewMatrix(PaintPass.WorldBehindParallax, viewMatrix);
            Painter.SetViewMatrix(PaintPass.World, viewMatrix);
            Painter.SetViewMatrix(PaintPass.WorldInFrontParallax, viewMatrix);
            Painter.SetViewMatrix(PaintPass.Background, viewMatrix);
            Painter.SetViewMatrix(PaintPass.WorldInFrontFrame, viewMatrix);
        }

        private void SetPlayerAtLevelStart()
        {
            // Looks up the checkpoint with the fixed level-start UID; when it and a player exist,
            // the checkpoint handler is cleared down to that checkpoint and the world restored
            // from it.
            Checkpoint levelStart = World.FindByUID(Checkpoint.LEVELSTARTUID) as Checkpoint;

            if (levelStart != null && Player != null)
            {
                World.CheckpointedHandler.Clear(levelStart);
                World.CheckpointedHandler.Restore(World);
            }
        }

        public void RestartFromLastCheckpoint()
        {
            StopSounds();
            // The change delegate restores the world only if the checkpoint handler reports a
            // restorable state; fast fade in and out wrap the switch.
            Switch("game", null, delegate { if (World.CheckpointedHandler.IsRestorable) World.CheckpointedHandler.Restore(World); },
                             GameStateTransitionPreset.CreateFastFadeIn(Graphics), GameStateTransitionPreset.CreateFastFadeOut(Graphics));
        }

        public void RestartLevel(GameDifficulty difficulty)
        {
            StopSounds();

            // An active statistic is cancelled before a new one begins with the chosen difficulty
            // and the same world info.
            if (Game.GameStatistic.IsActive)
                Game.GameStatistic.Cancel();

            Game.GameStatistic.GameDifficulty = difficulty;
            Game.GameStatistic.Begin(Game.GameStatistic.WorldInfo);
            Switch(_supportGetReady ? "getready" : "game", null, 
                delegate 
                { 
                    // Inside the change delegate the player is placed at the level start before
                    // the world is reset, the ghost is restarted, and one zero-time world update
                    // follows.
                    SetPlayerAtLevelStart();  World.Reset(); 
                    Ghost.Begin();
                    World.Update(GameTimeHelper.Zero); 
                },
                GameStateTransitionPreset.CreateFastFadeIn(Graphics), GameStateTransitionPreset.CreateFastFadeOut(Graphics));
        }

        public void QuitToMenu()
        {
            StopSounds();
            if (Game.GameStatistic.IsActive)
                Game.GameStatistic.Cancel();

            // Leaves the level by switching the whole game to its "loader" state with data that
            // names the menu part and the "menu" file.
            LoaderData loaderData = new LoaderData();
            loaderData.Part = LoaderData.GamePart.Menu;
            loaderData.FileName = "menu";
            Game.Switch("loader", loaderData, null, GameStateTransitionPreset.CreateFastFadeIn(Graphics), GameStateTransitionPreset.CreateFastFadeOut(Graphics));
        }

        public void PauseAudio(bool pause)
        {
            // Does nothing when no audio engine service is registered; otherwise the music player
            // and the "Default" audio category are paused or resumed together.
            IAudioEngineService audioEngineService = Services.GetService(typeof(IAudioEngineService)) as IAudioEngineService;
            if (audioEngineService == null)
                return;

            if (pause)
            {
                Singleton<MusicPlayer>.Instance.Pause();
                AudioCategory defaultCategory = audioEngineService.AudioEngine.GetCategory("Default");
                defaultCategory.Pause();
            }
            else
            {
                Singleton<MusicPlayer>.Instance.Resume();

                AudioCategory defaultCategory = audioEngineService.AudioEngine.GetCategory("Default");
                defaultCategory.Resume();
            }
        }

        public void StopSounds()
        {
            // Only the "Default" category is stopped, with AsAuthored options; the music player is
            // left running.
            IAudioEngineService audioEngineService = Services.GetService(typeof(IAudioEngineService)) as IAudioEngineService;
            if (audioEngineService == null)
                return;

            AudioCategory defaultCategory = audioEngineService.AudioEngine.GetCategory("Default");
            defaultCategory.Stop(AudioStopOptions.AsAuthored);
        }

        public bool CheckToPause()
        {
            // Never pauses during a state transition; otherwise pauses only on a fresh Start
            // click.
            if (_stateHandler.IsTransitioning)
                return false;
            if (_input.GetClicked("start"))
                return true;
            return false;
        }

        public bool CheckGamePadProblem()
        {
            // The -NoGamepad flag turns the check off; otherwise a disconnected pad for logical
            // player one counts as a problem.
            if (Commandline.GetBool("-NoGamepad", false))
                return false;

            GamePadState state = GamePad.GetState(Singleton<LogicalPlayerHandler>.Instance[LogicalPlayerIndex.One]);
            if (!state.IsConnected)
                return true;

            return false;
        }
    }
}
