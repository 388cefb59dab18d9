using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Protein;

namespace Game {
	/// <summary>
	///  This is the main type for your game
	/// </summary>
	public class Game1 : Microsoft.Xna.Framework.Game, IGameStateService, IGameWindowService, IGameStatisticService, IGameWorldInfoService, IGameDifficultyService,IAwardNotificatorService, DalriNo.IOnlineDataSyncManagerService {
		GraphicsDeviceManager _graphics;

		private GameStateHandler _stateHandler;

		private Loader _loader;

		/// <summary>
		///  Current Git Revision information 
		/// </summary>
		public WorkingCopyInfo WorkingCopyInfo {
			get;
			private set;
		}

		/// <summary>
		///  Game update timer
		/// </summary>
		private Stopwatch _updateTime;

		/// <summary>
		///  Game draw timer
		/// </summary>
		private Stopwatch _drawTime;

		private Stopwatch _worldDrawTime;
		private Stopwatch _painterDrawTime;

		/// <summary>
		///  Elapsed draw time in milliseconds
		/// </summary>
		private long _elapsedDrawMilliseconds;

		/// <summary>
		///  Elapsed update time in milliseconds
		/// </summary>
		private long _elapsedUpdateMilliseconds;

		/// <summary>
		///  Current framerate
		/// </summary>
		private long _framesPerSecond;

		/// <summary>
		///  Draw counter
		/// </summary>
		private long _framesCounter;

		/// <summary>
		///  One second frame counter
		/// </summary>
		private TimeSpan _oneSecondTimer;

		/// <summary>
		///  World draw track time
		/// </summary>
		private long _elapsedWorldDrawMilliseconds;

		/// <summary>
		///  Painter draw track time
		/// </summary>
		private long _elapsedPainterDrawMilliseconds;

		/// <summary>
		///  Is safe area visualization  enabled?
		/// </summary>
		private bool SafeAreaEnabled;

		/// <summary>
		///  Draw is enabled?
		/// </summary>
		private bool DrawEnabled {
			get;
			set;
		}

		/// <summary>
		///  Update is enabled?
		/// </summary>
		private bool UpdateEnabled {
			get;
			set;
		}


		/// <summary>
		///  Counter for executed updates
		/// </summary>
		int _totalUpdatesExecuted;

		/// <summary>
		///  Singlestep option flag
		/// </summary>
		private bool _singleStep;

		/// <summary>
		///  Remainint single steps count
		/// </summary>
		int _remainingSteps;

		/// <summary>
		///  Current slowdown simulation
		/// </summary>
		private GameSlowdownSimulation _slowdownSimulation;

		/// <summary>
		///  Slowdown milliseconds
		/// </summary>
		int _slowdownMilliseconds;

		/// <summary>
		///  Debugwatch category 
		/// </summary>
		private DebugWatchCategory DebugCategory;

		/// <summary>
		/// Commandline.Parse runs before the Game1 constructor because the constructor and
		/// Initialize read -Width, -Height, -FullScreen, -SafeArea and the level options from it.
		/// </summary>
		public static void Main ( string[] args ) {
			Commandline.Parse(args);
			using (Game1 game = new Game1()) {
				game.IsMouseVisible = true;
				game.Run();
			}
		}

		/// <summary>
		///  Create Game1 object
		/// </summary>
		public Game1() {
			_stateHandler = new GameStateHandler();
			_updateTime = new Stopwatch();
			_drawTime = new Stopwatch();
			_worldDrawTime = new Stopwatch();
			_painterDrawTime = new Stopwatch();

			_oneSecondTimer = TimeSpan.Zero;

			// some debug tests first
			HashString.FunctionalTest();
			DalriNo.TopScoreEntry.FunctionalTest();

			// Add components
			Components.Add(KeyBoard.Instance);
			Components.Add(Mouse.Instance);
			Components.Add(MusicPlayer.Instance);
			Components.Add(DebugWatch.Instance);
			// CreateDiagnostics is marked Conditional("DEBUG") and Conditional("PROFILE"). In
			// other builds this call is removed and DebugCategory stays null.
			CreateDiagnostics();
			Components.Add(new ProfilerComponent(this));
			Components.Add(new SavegameIconComponent(this));

			_onlineDataManager = new DalriNo.OnlineDataSyncManager(1, this);
			Components.Add(_onlineDataManager);
			Services.AddService(typeof(DalriNo.IOnlineDataSyncManagerService), this);

			var audioEngine = new AudioEngineComponent("Content\\Audio\\audio.xgs");
			Components.Add(audioEngine);

			// Add services
			Services.AddService(typeof(IAudioEngineService), audioEngine);
			Services.AddService(typeof(IGameStateService), this);
			Services.AddService(typeof(IGameWindowService), this);

			// This is the default statistic. Initialize replaces it with one built from
			// GameWorldInfoCollection when the game starts straight into a level.
			GameStatistic = new GameStatistic(this);
			Services.AddService(typeof(IGameStatisticService), this);
			Services.AddService(typeof(IGameWorldInfoService), this);
			Services.AddService(typeof(IGameDifficultyService), this);

			_awardComponent = new AwardNotificatorComponent(this);
			Components.Add( _awardComponent );
			Services.AddService(typeof(IAwardNotificatorService), this);

			// init GuideProxy
			GuideProxy.Instance.Initialize(this);

			// DEVSKIP BEGIN =========
			bool debugSkipRushHour = false;
			// DEVSKIP END =========

			_graphics = new GraphicsDeviceManager(this);
			_graphics.PreferMultiSampling = false;
			_graphics.PreferredDepthStencilFormat = DepthFormat.Depth16;

			// DEVSKIP BEGIN =========
			//  Override resolution by user
			_graphics.PreferredBackBufferWidth = Painter.ScreenWidth = Commandline.GetInt("-Width", Painter.ScreenWidth);
			_graphics.PreferredBackBufferHeight = Painter.ScreenHeight = Commandline.GetInt("-Height", Painter.ScreenHeight);

			_graphics.IsFullScreen = Commandline.GetBool("-FullScreen", _graphics.IsFullScreen);

			// With debugSkipRushHour false, vsync and the fixed time step stay on. True would let
			// update and draw run unthrottled.
			_graphics.SynchronizeWithVerticalRetrace = !debugSkipRushHour;
			IsFixedTimeStep = !debugSkipRushHour;

			DrawEnabled = true;
			UpdateEnabled = true;

			SafeAreaEnabled = Commandline.GetBool("-SafeArea", false);

			GameContentManager.Enumerate("Content");
			// DEVSKIP END =========
		  
			Content = _content = new GameContentManager(Services,"Content");

			// never unload files
			List<HashString> filesToNeverUnload = Content.Load<List<HashString>>("neverunload");
			_content.NeverUnload(filesToNeverUnload);

			// Version loading
			WorkingCopyInfo = Content.Load<WorkingCopyInfo>("version");
			// For example, a title "Game" with Revision 42 becomes "Game - Rev 42".
			Title += string.Format(" - Rev {0}", WorkingCopyInfo.Revision);

			// XML text  loading
			List<LOC.Entry> locEntries = Content.Load<List<LOC.Entry>>(GameContentManager.CombineTextPath("text"));
			LOC.Instance.Add(locEntries);

			// load vibration GameWorld
			_vibrationData = Content.Load<GameWorld>(GameContentManager.CombineLevelPath("vibration"));
			// The vibration world is loaded here but only initialized in Initialize, after Painter
			// has been set up.
			Services.AddService(typeof(IVibrationDataService), new VibrationDataService(_vibrationData));

			// The "null" state has no callbacks. ExitGame switches to it so nothing updates or
			// draws while the exit fade runs.
			_stateHandler.Register("null", null, null, null, null);

			Ingame = new Ingame(this);
			_stateHandler.Register("ingame", Ingame.Activate, Ingame.Deactivate, Ingame.Update, Ingame.Draw);

			_loader = new Loader(this);
			_stateHandler.Register("loader", _loader.Activate, _loader.Deactivate, _loader.Update, _loader.Draw);

			Menu = new Menu(this);
			_stateHandler.Register("menu", Menu.Activate, Menu.Deactivate, Menu.Update, Menu.Draw);

			// This is 20 ms of simulated slowdown per frame. The UpdateDraw modes split it into 10
			// ms in Update and 10 ms in Draw.
			_slowdownMilliseconds = 20;

			Exiting += OnExitingGame;
		}
		 
		/// <summary>
		/// Allows the game to perform any initialization it needs to before starting to run.
		/// This is where it can query for any required services and load any non-graphic
		/// related content.  Calling base.Initialize will enumerate through any components
		/// and initialize them as well.
		/// </summary>
		protected override void Initialize() {
			// Components are initialized before Painter, the vibration world and the loader are
			// set up.
			base.Initialize();


			// initialize painter
			Painter.Initialize(GraphicsDevice, Content);

			// initialize global world data
			_vibrationData.Initialize(this, _content);

			// load gameworld info collection
			GameWorldInfoCollection = Content.Load<GameWorldInfoCollection>("levels");

			// load global gameworld informations
			for (int i = 0; i < GameWorldInfoCollection.Count; ++i) {
				GameWorldInfo.AddInfo(GameWorldInfoCollection[i]);
			}

			// load global award infos
			List<AwardInfo> awardInfos = Content.Load<List<AwardInfo>>("awards");
			for (int i = 0; i < awardInfos.Count; ++i) {
				AwardInfo.AddInfo(awardInfos[i]);
			}

			_loader.Init(this, _content);
			LoaderData data = new LoaderData();

			if (Commandline.Exists("-LevelNr")) {
                //  Start by command line level number
                int levelNr = Math.Max(0, Commandline.GetInt("-LevelNr", 0) - 1);
				data.Part = LoaderData.GamePart.Ingame;
				data.FileName = GameWorldInfoCollection[levelNr].UID;
				GameStatistic = new GameStatistic(this, GameWorldInfoCollection);
			} else if (Commandline.Exists("-Level")) {
                //  Start by command line level name
                data.Part = LoaderData.GamePart.Ingame;
				data.FileName = Commandline.GetString("-Level", "test");
				GameStatistic = new GameStatistic(this, GameWorldInfoCollection);
			} else {
                //  Otherwise start normally
                data.Part = LoaderData.GamePart.Boot;
				data.FileName = Commandline.GetString("-Menu", "menu");
			}

			// switch to initial state
			_stateHandler.Switch("loader", data);
		}



        /// <summary>
        ///  This function creates the internal diagnostics watch of "Game" class
        /// </summary>
        [Conditional("DEBUG"), Conditional("PROFILE")]
		private void CreateDiagnostics() {
			DebugCategory = DebugWatch.Instance.Add("GAME");
			DebugCategory.Enabled = Commandline.GetBool("-DebugGame", false);

			// Timings are whole milliseconds held in a long, so "{0:f}" always shows zero
			// decimals, e.g. 16 as "16.00ms".
			DebugCategory.Add("Framerate", (out string text) => { text = string.Format("{0} fps", _framesPerSecond); return true; });
			DebugCategory.Add("Update", (out string text) => { text = string.Format("{0:f}ms {1}", _elapsedUpdateMilliseconds, UpdateEnabled ? "" : "(off)"); return true; });
			DebugCategory.Add("Draw", (out string text) => { text = string.Format("{0:f}ms {1}", _elapsedDrawMilliseconds, DrawEnabled ? "" : "(off)"); return true; });
			DebugCategory.Add("Draw(World)", (out string text) => { text = string.Format("{0:f}ms {1}", _elapsedWorldDrawMilliseconds, DrawEnabled ? "" : "(off)"); return true; });
			DebugCategory.Add("Draw(Painter)", (out string text) => { text = string.Format("{0:f}ms {1}", _elapsedPainterDrawMilliseconds, DrawEnabled ? "" : "(off)"); return true; });

			// These entries return true only while there is something to report: single-stepping,
			// an active slowdown, or lost focus.
			DebugCategory.Add("Singlestep", (out string text) => { text = string.Format("{0}", _singleStep.ToString()); return _singleStep; });
			DebugCategory.Add("Slowdown", (out string text) => { text = string.Format("{0}", _slowdownSimulation.ToString()); return _slowdownSimulation != GameSlowdownSimulation.None; });
			DebugCategory.Add("Updates", (out string text) => { text = string.Format("{0}", _totalUpdatesExecuted); return _singleStep; });
			// World-dependent entries return false with empty text while no Ingame world is
			// loaded.
			DebugCategory.Add("OBJs", (out string text) => { if (Ingame.World == null) { text = ""; return false; } text = string.Format("{0:d}", Ingame.World.Map.Statistic.ActiveTotal); return true; });
			DebugCategory.Add("Focused", (out string text) => { text = string.Format("{0}", Focused); return Focused == false; });
			DebugCategory.Add("Particles", (out string text) => { if (Ingame.World == null) { text = string.Empty; return false; } text = string.Format("{0}", Ingame.World.ActiveParticlesCount); return true; });
			DebugCategory.Add("Vibrations", (out string text) => { if (Ingame.World == null || Ingame.World.Vibrations == null) { text = string.Empty; return false; } text = string.Format("{0}", Ingame.World.Vibrations.ActiveCount); return true; });
		}

		/// <summary>
		/// UnloadContent will be called once per game and is the place to unload
		/// all content.
		/// </summary>
		protected override void UnloadContent() {
			Content.Unload();
		}

		/// <summary>
		/// Allows the game to run logic such as updating the world,
		/// checking for collisions, gathering input, and playing audio.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Update(GameTime gameTime) {
			_updateTime.Restart();

			// Vibration requests made by components and the game update are collected between
			// Reset here and Apply at the end of Update.
			VibrationManager.Instance.Reset();

			base.Update(gameTime);

			// update seconds timer and frame counter
			UpdateFps(gameTime);

			// update debug keys
			UpdateDebugKeys(gameTime);

			// update debug slowdown simulation
			UpdateDebugSlowdownSimulation(gameTime);

			// update game
			if (UpdateEnabled) {
				UpdateGame(gameTime);
			}

			VibrationManager.Instance.Apply();

			_updateTime.Stop();
			_elapsedUpdateMilliseconds = _updateTime.ElapsedMilliseconds;

			// This counts updates since the last Draw, which resets it to zero.
			_updatesBetweenDraw++;

			// collect update stats
			_timeBetweenUpdate = (float)(gameTime.TotalGameTime - _lastUpdate).TotalMilliseconds;
			_lastUpdate = gameTime.TotalGameTime;

			// When fixed-step updates fall behind, ResetElapsedTime drops the backlog instead of
			// running catch-up updates.
			if (gameTime.IsRunningSlowly) {
				ResetElapsedTime();
			}
		}

		/// <summary>
		///  Track frames per second
		/// </summary>
		private void UpdateFps(GameTime gameTime) {
			// _framesCounter counts Draw calls. Subtracting one second keeps the remainder: at
			// 1.016 s the timer continues from 0.016 s. Because the comparison is strict, exactly
			// 1.0 s waits one more tick.
			_oneSecondTimer += gameTime.ElapsedGameTime;
			if (_oneSecondTimer > TimeSpan.FromSeconds(1.0)) {
				_oneSecondTimer -= TimeSpan.FromSeconds(1.0);
				_framesPerSecond = _framesCounter;
				_framesCounter = 0;
			}
		}

		/// <summary>
		///  Game update implementation
		/// </summary>
		private void UpdateGame(GameTime gameTime) {
			bool executeUpdate = true;
			if (_singleStep) {
				// This is a post-decrement, so _remainingSteps 2 lets exactly two updates through.
				// After that the counter keeps dropping below zero and every further update is
				// skipped.
				executeUpdate = _remainingSteps-- > 0;
			}

			if (executeUpdate) {
				// update active state
				if ( Singleton<GuideProxy>.Instance.IsVisible == false) {
					_stateHandler.Update(gameTime);
				}

				// track updates executed
				_totalUpdatesExecuted++;
			}
		}

		/// <summary>
		///  Update debug keys
		/// </summary>
		private void UpdateDebugKeys(GameTime gameTime) {
		}

		/// <summary>
		///  This function executes a simulation of heavy game slowdown
		/// </summary>
		private void UpdateDebugSlowdownSimulation(GameTime gameTime) {
			// This is the update-side half of the slowdown simulation. FixedDraw and RandomDraw
			// sleep only in Draw; the UpdateDraw modes sleep in both.
			switch (_slowdownSimulation) {
				default:
					break;
				case GameSlowdownSimulation.FixedUpdate:
					Thread.Sleep(_slowdownMilliseconds);
					break;
				case GameSlowdownSimulation.FixedUpdateDraw:
					Thread.Sleep(_slowdownMilliseconds / 2);
					break;
				case GameSlowdownSimulation.RandomUpdate:
					Thread.Sleep(Math2.Random.Next(_slowdownMilliseconds));
					break;
				case GameSlowdownSimulation.RandomUpdateDraw:
					Thread.Sleep(Math2.Random.Next(_slowdownMilliseconds / 2));
					break;
			}
		}

		/// <summary>
		/// This is called when the game should draw itself.
		/// </summary>
		/// <param name="gameTime">Provides a snapshot of timing values.</param>
		protected override void Draw(GameTime gameTime) {
			_framesCounter++;

			_drawTime.Restart();
			// The painter timer covers Painter.Begin here and Painter.End below. Start at the
			// later point adds to it instead of restarting.
			_painterDrawTime.Restart();
			Painter.Begin();

			// By default, we do not transform the paint passes
			for (int i = 0; i < 11; ++i) {
				Painter.SetViewMatrix((PaintPass)i, Matrix.Identity);
			}

			_painterDrawTime.Stop();

			// Components draw before the safe-area overlay and the active state.
			base.Draw(gameTime);

			// DEVSAFEAREA BEGIN =====================
			if (SafeAreaEnabled) {
				DrawSafeArea();
			}
			// DEVSAFEAREA END =====================

			// draw active state
			if (DrawEnabled) {

				_worldDrawTime.Restart();
				_stateHandler.Draw();
				_worldDrawTime.Stop();

				// update slowdown simulation
				switch (_slowdownSimulation) {
					default:
						break;
					case GameSlowdownSimulation.FixedDraw:
						Thread.Sleep(_slowdownMilliseconds);
						break;
					case GameSlowdownSimulation.FixedUpdateDraw:
						Thread.Sleep(_slowdownMilliseconds / 2);
						break;
					case GameSlowdownSimulation.RandomDraw:
						Thread.Sleep(Math2.Random.Next(_slowdownMilliseconds));
						break;
					case GameSlowdownSimulation.RandomUpdateDraw:
						Thread.Sleep(Math2.Random.Next(_slowdownMilliseconds / 2));
						break;
				}
			}

			_painterDrawTime.Start();
			Painter.End(gameTime);
			_painterDrawTime.Stop();


			_drawTime.Stop();
			_elapsedDrawMilliseconds = _drawTime.ElapsedMilliseconds;

			_updatesBetweenDraw = 0;
		  
			_elapsedWorldDrawMilliseconds = _worldDrawTime.ElapsedMilliseconds;
			_elapsedPainterDrawMilliseconds = _painterDrawTime.ElapsedMilliseconds;
		} // draw

		/// <summary>
		///  This function debug-draws a visual indicator of the save safe area (check conditions)
		///  for phones
		/// </summary>
		private void DrawSafeArea() {
			// padX trims 2.5% per side and padY 5% per side. A 1280x720 viewport gives padX 32 and
			// padY 36.
			float padX = (GraphicsDevice.Viewport.Width - GraphicsDevice.Viewport.Width * 0.95f) * 0.5f;
			float padY = (GraphicsDevice.Viewport.Height - GraphicsDevice.Viewport.Height * 0.90f) * 0.5f;

			// top
			RectangleF rect = new RectangleF(0, 0, GraphicsDevice.Viewport.Width, padY);
			RectangleF rect2 = new RectangleF(0, GraphicsDevice.Viewport.Height - padY, GraphicsDevice.Viewport.Width, padY);
			// The side strips span only the height between the top and bottom strips (height minus
			// 2*padY), so the overlays do not overlap.
			RectangleF rect3 = new RectangleF(0, padY, padX, GraphicsDevice.Viewport.Height - padY * 2);
			RectangleF rect4 = new RectangleF(GraphicsDevice.Viewport.Width - padX, padY, padX, GraphicsDevice.Viewport.Height - padY * 2);

			Color color = new Color(1.0f, 0.0f, 0.0f, 0.25f);
			Painter.DrawRectangle(PaintJobTransformMode.None, rect, 0.0f, color, PaintBlendMode.Opaque, PaintPass.OverUI2);
			Painter.DrawRectangle(PaintJobTransformMode.None, rect2, 0.0f, color, PaintBlendMode.Opaque, PaintPass.OverUI2);
			Painter.DrawRectangle(PaintJobTransformMode.None, rect3, 0.0f, color, PaintBlendMode.Opaque, PaintPass.OverUI2);
			Painter.DrawRectangle(PaintJobTransformMode.None, rect4, 0.0f, color, PaintBlendMode.Opaque, PaintPass.OverUI2);
		}

		AwardNotificatorComponent _awardComponent;
		DalriNo.OnlineDataSyncManager _onlineDataManager;

		public HashString ActiveStateName {
			get { return _stateHandler.Current; }
		}
		public void Switch(HashString name, object data, GameStateChangeDelegate changeDelegate, IGameStateTransition enterTransition, IGameStateTransition leaveTransition) {
			_stateHandler.Switch(name, data, changeDelegate, enterTransition, leaveTransition);
		}

		void OnExitingGame(object sender, EventArgs e) {
			// Exit waits up to about 500 ms, in 10 ms steps, for the online manager to stop. Any
			// exception is swallowed so the exit continues.
			try {
				if (_onlineDataManager.Enabled) {
					_onlineDataManager.stop(null, true);
					for (int i = 500; i > 0 && _onlineDataManager.isStopping(); i -= 10) {
						System.Threading.Thread.Sleep(10);
					}
				}
			} catch {
			}
		}

		/// <summary>
		///  The game will be exited and a fade-in transition occurs.
		/// </summary>
		public void ExitGame() {
			// Music stops at once. base.Exit runs only from the change delegate of the switch to
			// "null", with its slow fades.
			Singleton<MusicPlayer>.Instance.Stop();

			Switch("null", null,
				(object activateData) => { base.Exit(); },
				GameStateTransitionPreset.CreateSlowFadeIn(GraphicsDevice),
				GameStateTransitionPreset.CreateSlowFadeOut(GraphicsDevice));
		}

		/// <summary>
		/// On sign-out, sync stops, saving is disabled, and player, award and statistic data are
		/// cleared so none carries over.
		/// </summary>
		public void OnActivePlayerSignedOut() {
			_onlineDataManager.stop(null, false);
			Singleton<Savegame>.Instance.Enabled = false;
			Singleton<LogicalPlayerHandler>.Instance.Reset();
			_awardComponent.Reset();
			GameStatistic.Clear();
		}

		public GameWorldInfoCollection GameWorldInfoCollection {
			get;
			private set;
		}

		public bool ContainsPt(Vector2 mouseCoord) {
			// Points never count as inside while the window is inactive. The rectangle is in
			// client coordinates from (0,0).
			if (IsActive == false || Focused == false) {
				return false;
			}

			return new RectangleF(0, 0, Window.ClientBounds.Width, Window.ClientBounds.Height).ContainsPt(mouseCoord);
		}

		public string Title {
			get {
				return Window.Title;
			}
			set {
				Window.Title = value;
			}
		}

		/// <summary>
		/// Focused mirrors IsActive and ignores writes. Location always reads (0,0) and ignores
		/// writes.
		/// </summary>
		public bool Focused
		{
			get
			{
				return IsActive;
			}
			set
			{
			}
		}

		public Point Location
		{
			get
			{
				return new Point(0, 0);
			}
			set
			{
			}
		}

		/// <summary>
		/// Both settings calls always report success without reading or writing anything.
		/// </summary>
		public bool ReadSettings() {
			return true;
		}

		public bool WriteSettings() {
			return true;
		}

		public Microsoft.Xna.Framework.GamerServices.GameDifficulty GameDifficulty {
			get {
				return GameStatistic.GameDifficulty;
			}
		}

		public bool IsInsideGameDifficulty ( GameDifficulty min, GameDifficulty max ) {
			GameDifficulty current = GameStatistic.GameDifficulty;
			// Both bounds are inclusive.
			if ( current >= min && current <= max ) {
				return true;
			}
			return false;
		}

		public IAwardNotificator AwardNotification {
			get {
				return _awardComponent;
			}
		}
		DalriNo.OnlineDataSyncManager DalriNo.IOnlineDataSyncManagerService.OnlineDataManager { 
			get { 
				return _onlineDataManager; 
			}
		}
		public Ingame Ingame {
			get;
			private set;
		}

		public Menu Menu {
			get;
			private set;
		}

		public GameStatistic GameStatistic {
			get;
			set;
		}

		private int DrawUpdateEnable;

		bool IGameWindowService.IsActive {
			get { return IsActive; }
		}

		private int _updatesBetweenDraw;	
		private float _timeBetweenUpdate;
		private TimeSpan _lastUpdate;

		private GameContentManager _content;

		private GameWorld _vibrationData;
	}
}
