/*
 * Runs the loading screen between game parts. A small loading world with rotating hint texts stays
 * on screen while menu or in-game content loads, either on a worker thread or inline. Init loads
 * that world and shuffles the available hint keys. Activate, called on each switch, resets the
 * screen, starts a save outside trial mode and begins the load. Update keeps the world running and
 * switches to the target state once the load is done, the minimum time has passed and no save is
 * busy. The loading work reports completion through the _done flag, which Update polls.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Protein;

namespace Game
{
    public class Loader
    {
        private Game1 _game;
        private GraphicsDevice Graphics;
        private GameServiceContainer Services;
        private IGameContentManager Content;

        /// <summary>
        /// Set by Activate; its Part decides what ThreadMethod loads and which state Update
        /// switches to.
        /// </summary>
        private LoaderData _activateData;
        private bool _done;

        private GameWorld _world;
        private GUIManager _manager;

        private System.Diagnostics.Stopwatch _loadingTimer = new System.Diagnostics.Stopwatch();
        private System.Diagnostics.Stopwatch _textTimer = new System.Diagnostics.Stopwatch();

        private System.Collections.Generic.List<HashString> _texts = new System.Collections.Generic.List<HashString>();
        private System.Random _randomizer = new System.Random();

        private int _currentTextIndex;
        private float _minLoadingTime;

        /// <summary>
        /// Loading runs on its own thread unless -NoMTL is given.
        /// </summary>
        public static bool MultiThreading
        {
            get
            {
                return !Commandline.GetBool("-NoMTL", false);
            }
        }

        public Loader(Game1 game)
        {
            _game = game;
        }

        public void Init(Microsoft.Xna.Framework.Game game, IGameContentManager content)
        {
            Services = game.Services;
            Content = new GameContentManager(Services, "Content");

            _world = Content.Load<GameWorld>(GameContentManager.CombineLevelPath("loading"));
            // The handler is attached before Initialize. _manager is assigned only in that
            // handler, and Activate and NextText depend on it.
            _world.Initialized += OnInitializeGameWorld;
            _world.Initialize(game, Content);

            // Collects the keys loc_loading_hint0 to loc_loading_hint99 that exist in the
            // localization; gaps in the numbering are allowed.
            for (int i = 0; i < 100; i++)
            {
                HashString id = string.Format("loc_loading_hint{0}", i);
                if (LOC.Instance.Exists(id))
                {
                    _texts.Add(id);
                }
            }

            // Swaps each position with a random position anywhere in the list to shuffle the
            // hints; an empty list is left as it is.
            for (int i = 0; i < _texts.Count; i++)
            {
                int j = _randomizer.Next(_texts.Count);
                HashString t = _texts[i];
                _texts[i] = _texts[j];
                _texts[j] = t;
            }
        }

        private void OnInitializeGameWorld(object sender, EventArgs args)
        {
            _manager = _world.FindByUID("guimanager") as GUIManager;
            _manager.ConnectShow("hint", OnShowText);
            _manager.ConnectShow("hint2", OnShowText);
        }

        public void Activate(object data)
        {
            _activateData = data as LoaderData;

            // The timer measures the minimum display time, and _done is cleared before any loading
            // starts.
            _loadingTimer.Restart();
            _done = false;

            Services = _game.Services;
            Graphics = _game.GraphicsDevice;

            Singleton<MusicPlayer>.Instance.Clear();

            _world.Camera.SetPosition(Vector2.Zero);
            _manager.Reset();
            // Non-boot loads show rotating hints for at least 3000 ms; a boot load shows the logo
            // group for at least 5000 ms.
            if (_activateData.Part != LoaderData.GamePart.Boot)
            {
                _minLoadingTime = 3000;
                NextText();
            }
            else
            {
                _minLoadingTime = 5000;
                _manager.PushGroup("logo", HashString.Empty, false, true);
            }

            if (!Singleton<GuideProxy>.Instance.IsTrialMode)
            {
                Singleton<Savegame>.Instance.SaveAsync();
            }

            // With a worker thread, the frame target drops to 30 per second during loading, and
            // Deactivate restores 60. Without one, ThreadMethod runs to the end here, so _done is
            // already true when Activate returns.
            if (MultiThreading)
            {
                _game.TargetElapsedTime = System.TimeSpan.FromMilliseconds(1000.0 / 30.0);

                System.Threading.Thread thread = new System.Threading.Thread(ThreadMethod);
                thread.Start();
            }
            else
            {
                ThreadMethod();
            }
        }

        public void Deactivate()
        {
            if (MultiThreading)
            {
                _game.TargetElapsedTime = System.TimeSpan.FromMilliseconds(1000.0 / 60.0);
            }
            GC.Collect();
        }

        public void Update(GameTime gameTime)
        {
            // Hints change every 4 seconds, except during boot.
            if (_textTimer.ElapsedMilliseconds > 4000 && _activateData.Part != LoaderData.GamePart.Boot)
            {
                NextText();
            }

            _world.Update(gameTime);

            // The switch needs all of these: a finished load, a frame that is not running slowly,
            // the minimum time (waived when loading inline), and an idle savegame.
            if (!gameTime.IsRunningSlowly && _done)
            {
                if (_loadingTimer.ElapsedMilliseconds > _minLoadingTime || !MultiThreading)
                {
                    if(Singleton<Savegame>.Instance.IsBusy == false)
                    {
	                    switch (_activateData.Part)
	                    {
	                        case LoaderData.GamePart.Ingame:
	                            _game.Switch(
	                                "ingame",
	                                null,
	                                null,
	                                GameStateTransitionPreset.CreateSlowFadeIn(Graphics),
	                                GameStateTransitionPreset.CreateSlowFadeOut(Graphics));
	                            break;
	                        case LoaderData.GamePart.Boot:
	                        // Boot and Menu both lead to the menu state.
	                        case LoaderData.GamePart.Menu:
	                            _game.Switch(
	                                "menu",
	                                null,
	                                null,
	                                GameStateTransitionPreset.CreateSlowFadeIn(Graphics),
	                                GameStateTransitionPreset.CreateSlowFadeOut(Graphics));
	                            break;
	                    }
                    }
                }
            }

            // Every loading frame sleeps 24 ms, in both modes.
            System.Threading.Thread.Sleep(24);
        }

        private void OnShowText(GUIGroup sender, bool show)
        {
            if (show == false)
            {
                return;
            }

            // The widget is found by the group UID plus ".text", for example hint.text.
            GUITextWidget widget = _manager.GetWidget(sender.UID + ".text") as GUITextWidget;

            if (_texts.Count > 0 && widget != null)
            {
                widget.ComposedText = LOC.Instance[_texts[_currentTextIndex]];
            }
        }

        /// <summary>
        /// Advances through the shuffled hints and wraps at the end. It alternates between the hint
        /// and hint2 groups, so each change pushes the group that is not active, and OnShowText
        /// fills in the text when that group is shown.
        /// </summary>
        private void NextText()
        {
            _textTimer.Restart();

            _currentTextIndex++;
            _currentTextIndex %= _texts.Count;

            if (_manager.ActiveGroup != null && _manager.ActiveGroup.UID == "hint")
            {
                _manager.PushGroup("hint2", HashString.Empty, false);
            }
            else
            {
                _manager.PushGroup("hint", HashString.Empty, false);
            }
        }

        public void Draw()
        {
            _world.ApplyPainterSettings();

            // Every paint pass the world uses gets the loading camera's view matrix before
            // drawing.
            Painter.SetViewMatrix(PaintPass.Background0, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Background1, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Background2, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Decoration0, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Decoration1, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Decoration2, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Foreground0, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.Foreground1, _world.Camera.ViewMatrix);

            _world.Draw();
        }

        private void ThreadMethod()
        {
            if (MultiThreading)
            {
                // The worker thread pins itself to hardware thread 4.
                System.Threading.Thread.CurrentThread.SetProcessorAffinity(4);
            }

            // Any loaded menu or in-game content is unloaded first, so only the target part is
            // loaded at the end.
            if (_game.Menu.IsLoaded)
	        {
		        _game.Menu.Unload();
	        }

	        if (_game.Ingame.IsLoaded)
	        {
                _game.Ingame.Unload();
	        }

	        switch (_activateData.Part)
	        {
	            case LoaderData.GamePart.Boot:
	            case LoaderData.GamePart.Menu:
		            _game.Menu.Load(_activateData.FileName);
	                break;

	            case LoaderData.GamePart.Ingame:
		            _game.Ingame.Load(_activateData.FileName);
	                break;
	        }

	        // This is set last, after the load has returned, and it is what Update waits on.
	        _done = true;
        }

    }
}
