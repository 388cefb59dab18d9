namespace Game
{
  using Microsoft.Xna.Framework;
  using Microsoft.Xna.Framework.GamerServices;
  using Microsoft.Xna.Framework.Input;
  using Protein;
  using System;
  using System.Collections.Generic;

  /// <summary>
  /// class Menu.
  /// </summary>
  [System.CLSCompliant(false)]
  public class Menu
  {
#region Fields (15) 

    private Game1 Owner;

    private GameWorld _world;
    private GUIManager _manager;
    private IGameContentManager _content;
    private GameWorldInfoCollection _worlds;
    /// <summary>
    /// Static, so the group history survives Unload and is shared by every Menu instance. Only
    /// Deactivate and ShowTitleScreen rewrite it.
    /// </summary>
    private static List<HashString> _groupHistory = new List<HashString>();
    private bool _savegameInited;
    private bool _savegameCompleted;
    private int _selectedLevelIndex;

    private GUIScreenHowToPlay _howToPlayScreen;
    private GUIScreenSettings _settingsScreen;
    private GUIScreenLevelSelect _levelSelectScreen;
    private GUIScreenCredits _creditsScreen;
    private GUIScreenAwards _awardsScreen;
    private GUIScreenLeaderboard _leaderboardScreeen;
    private GUIScreenCheatCode _enterCheatCodeScreen;
    private FirstBootSafearea _firstBootSafeareaScreen;
    private GUILiveButtons _liveButtons;
    private GUIScreenJukebox _jukeboxScreen;

#endregion Fields 

#region Properties (1) 

    /// <summary>
    /// Set at the end of Load and cleared at the end of Unload.
    /// </summary>
    public bool IsLoaded { get; set; }

#endregion Properties 

#region Constructors (1) 

    /// <summary>
    /// Initializes a new instance based on the specified game.
    /// </summary>
    /// <param name="game">The game.</param>
    public Menu(Game1 game)
    {
      Owner = game;
    }

#endregion Constructors 

#region Methods (25) 

// Public Methods (7) 

    /// <summary>
    /// Loads the specified node tree node.
    /// </summary>
    /// <param name="fileName">The uid.</param>
    public void Load(HashString fileName)
    {
      // Each load gets its own content manager, which Unload releases together with everything
      // loaded through it.
      _content = new GameContentManager(Owner.Services, "Content");
      _worlds = Owner.GameWorldInfoCollection;
      _world = _content.Load<GameWorld>(GameContentManager.CombineLevelPath(fileName));
      // The handler is subscribed before Initialize. The GUI wiring in OnInitializeGameWorld would
      // be missed if the event were raised during that call.
      _world.Initialized += OnInitializeGameWorld;
      _world.Initialize(Owner, _content);

      IsLoaded = true;
    }

    /// <summary>
    /// Unloads this instance.
    /// </summary>
    public void Unload()
    {
      if (_world != null)
      {
        // The world is disposed before its content manager is unloaded, because the world was
        // loaded through that manager.
        _world.Dispose();
        _world = null;
      }

      if (_content != null)
      {
        _content.Unload();
        _content = null;
      }

      _jukeboxScreen = null;
      _howToPlayScreen = null;
      _settingsScreen = null;
      _firstBootSafeareaScreen = null;
      _levelSelectScreen = null;
      _creditsScreen = null;
      _awardsScreen = null;
      _liveButtons = null;

      _worlds = null;
      _manager = null;

      IsLoaded = false;
    }

    /// <summary>
    /// Activates this instance.
    /// </summary>
    public void Activate(object data)
    {
      // The camera goes back to the origin on every activation, so the menu always draws from the
      // same view whatever it was showing before.
      _world.Camera.SetPosition(Vector2.Zero);
      // Reset comes first so that the history restored below is not overwritten.
      _manager.Reset();

      if (Singleton<LogicalPlayerHandler>.Instance.HasActivePlayer)
      {
        Singleton<MusicPlayer>.Instance.Play(_manager.Music, true);
        // The history is static and Deactivate seeds it with "main", so a returning player lands
        // on the main group rather than the title.
        _manager.SetHistory(_groupHistory);
      }
      else
      {
        ShowTitleScreen();
      }
    }

    private void ShowTitleScreen()
    {
      // The player may sign out anytime.
      Owner.OnActivePlayerSignedOut();

      Singleton<MusicPlayer>.Instance.Stop();

      // The history is cleared so that backing out of the title cannot reach groups from the
      // previous session.
      _groupHistory.Clear();
      _manager.PushGroup("title", "title.start", false);
    }

    /// <summary>
    /// Deactivates this instance.
    /// </summary>
    public void Deactivate()
    {
      // This runs when the menu is left. On the next Activate with an active player, SetHistory
      // receives exactly ["main"].
      _groupHistory.Clear();
      _groupHistory.Add("main");
    }

    /// <summary>
    /// Updates the specified game time.
    /// </summary>
    /// <param name="gameTime">The game time.</param>
    public void Update(GameTime gameTime)
    {
      // If the player signs out while a Message Box is visible, this leads to an exception.
      // So we check before opening a new Message Box.
      if (Singleton<LogicalPlayerHandler>.Instance.HasActivePlayer &&
          !Singleton<LogicalPlayerHandler>.Instance.IsActivePlayerSignedIn)
      {
        // The callback signs the player out and returns to the title screen. It also ends the
        // message box, clearing the condition checked here.
        Singleton<GuideProxy>.Instance.BeginShowMessageBox(
          Singleton<LOC>.Instance["loc_profile_signedout_title"],
          Singleton<LOC>.Instance["loc_profile_signedout_text"],
          new string[] { Singleton<LOC>.Instance["loc_profile_ok"] },
          0, MessageBoxIcon.Warning, OnProfileSignOutMessageBoxInput, this);
      }

      // Live buttons are updated before the world, in the same frame.
      _liveButtons.Update(gameTime);
      _world.Update(gameTime);
    }

    /// <summary>
    /// Called when [profile sign out message box input].
    /// </summary>
    /// <param name="result">The result.</param>
    private void OnProfileSignOutMessageBoxInput(IAsyncResult result)
    {
      // The sign-out runs before the title screen is pushed. EndShowMessageBox comes last.
      Owner.OnActivePlayerSignedOut();
      ShowTitleScreen();
      Singleton<GuideProxy>.Instance.EndShowMessageBox(result);
    }

    /// <summary>
    /// Draws this instance.
    /// </summary>
    public void Draw()
    {
      // The world's painter settings are applied before the per-pass view matrices are set.
      _world.ApplyPainterSettings();

      // Every pass, the GUI included, uses the camera's view matrix, so menu widgets move with the
      // camera.
      Painter.SetViewMatrix(PaintPass.BackgroundImage, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.Skypan, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.BackgroundObject, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.BackgroundDetail, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.InteractObject, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.InteractObjectDetail, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.ForegroundObject, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.ForegroundObjectDetail, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.Vignette, _world.Camera.ViewMatrix);
      Painter.SetViewMatrix(PaintPass.GraphicalUserInterface, _world.Camera.ViewMatrix);

      _world.Draw();
    }

#endregion 

#region Methods (19)

// Private Methods (19) 

    /// <summary>
    /// Called when [initialize game world].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="System.EventArgs"/> instance containing the event data.</param>
    private void OnInitializeGameWorld(object sender, System.EventArgs args)
    {
      IPaintPassableGameObject paintPassable = null;

      // The borders are moved into the vignette pass when the world has them. Missing borders are
      // skipped without error.
      paintPassable = _world.FindByUID("border.top") as IPaintPassableGameObject;
      if (paintPassable != null)
      {
        paintPassable.Pass = PaintPass.Vignette;
      }

      paintPassable = _world.FindByUID("border.bottom") as IPaintPassableGameObject;
      if (paintPassable != null)
      {
        paintPassable.Pass = PaintPass.Vignette;
      }

      // Every line after this dereferences _manager, so the loaded world must contain a
      // "guimanager" object of this type.
      _manager = _world.FindByUID("guimanager") as GUIManager;

      _howToPlayScreen = new GUIScreenHowToPlay(_manager, "howtoplay", "loc_howtoplay_page");
      _manager.ConnectPush("options.tutorial", OnPushHowToPlay);

      _settingsScreen = new GUIScreenSettings(_manager, "settings", true);
      _manager.ConnectPush("options.settings", OnPushSettings);

      _firstBootSafeareaScreen = new FirstBootSafearea(_manager, "safearea", true);
      _enterCheatCodeScreen = new GUIScreenCheatCode(_manager);
      _manager.ConnectPush("options.cheat", OnPushCheat);

      _jukeboxScreen = new GUIScreenJukebox(_manager);

      _levelSelectScreen = new GUIScreenLevelSelect(_manager);
      _manager.ConnectPush("main.level", OnPushSelectLevel);
      // The chosen level is remembered for the difficulty buttons, which start freeplay on
      // _selectedLevelIndex. Until a level is picked, that value is 0.
      _levelSelectScreen.OnPush += delegate(GUIWidget sender2, GameWorldInfo worldInfo2)
      {
        _selectedLevelIndex = worldInfo2.LevelNr;
        ShowLevelStats(worldInfo2.LevelNr);
      };

      // Show the version info.
      GUITextWidget version = _manager.GetWidget("main.version") as GUITextWidget;
      if (version != null)
      {
        // This is disabled so the version line is shown but cannot be focused or pushed.
        version.ComposedText = string.Format(" >>> PLAYTEST VERSION - Revision {0}", Owner.WorkingCopyInfo.Revision);
        version.Enabled = false;
      }

      _awardsScreen = new GUIScreenAwards(_manager, "awards");

      _leaderboardScreeen = new GUIScreenLeaderboard(_manager, "leaderboard");
      _manager.ConnectPush("main.leaderboard", OnPushLeaderboards);
      // While the leaderboard trial or upsell group is shown, buying the game returns straight to
      // main.
      _manager.Connect("leaderboardtrial", null, null, OnUpdateBuyGame);

      _manager.ConnectPush("main.back", OnPushMainBack);

      _manager.Connect("story", OnShowStory, null, null);
      _manager.ConnectPush("story.newgame", OnPushNewStory);

      _manager.Connect("title", null, null, OnUpdateTitleScreen);
      _manager.ConnectPush("returntoarcade.yes", OnPushReturnToArcade);

      _manager.ConnectPush("newstory.easy", OnPushNewStoryEasy);
      _manager.ConnectPush("newstory.normal", OnPushNewStoryNormal);
      _manager.ConnectPush("newstory.hard", OnPushNewStoryHard);

      _manager.ConnectPush("continuestory.easy", OnPushContinueStoryEasy);
      _manager.ConnectPush("continuestory.normal", OnPushContinueStoryNormal);
      _manager.ConnectPush("continuestory.hard", OnPushContinueStoryHard);

      // Showing this group starts savegame initialisation, and its update handler then polls until
      // loading or saving is done.
      _manager.Connect("savegameinit", null, OnShowCompleteSavegameInit, OnUpdateSavegameInit);
      _manager.Connect("savegametrial", null, null, OnUpdateSavegameTrial);

      _manager.ConnectPush("savegametrial.ok", OnPushSavegameOK);
      _manager.ConnectPush("savegameinfo.ok", OnPushSavegameOK);
      _manager.ConnectPush("upsell.ok", OnPushUpsellOK);
      _manager.Connect("upsell", null, null, OnUpdateBuyGame);

      _creditsScreen = new GUIScreenCredits(_manager.GetWidget("credits.text"));
      _manager.Connect("credits", OnShowCredits, null, OnUpdateCredits);

      _manager.ConnectPush("difficulty.easy", delegate(GUIWidget sender2, ref GUIWidgetClickEventArgs args2)
      {
        StartFreeplayGame(GameDifficulty.Easy);
      });
      _manager.ConnectPush("difficulty.normal", delegate(GUIWidget sender2, ref GUIWidgetClickEventArgs args2)
      {
        StartFreeplayGame(GameDifficulty.Normal);
      });
      _manager.ConnectPush("difficulty.hard", delegate(GUIWidget sender2, ref GUIWidgetClickEventArgs args2)
      {
        StartFreeplayGame(GameDifficulty.Hard);
      });

      // Setup Live buttons.
      _liveButtons = new GUILiveButtons(_manager);

      _liveButtons.AddRecommendButton("main.recommend");
      _liveButtons.AddBuyButton("main.buy");
      _liveButtons.AddBuyButton("savegametrial.buy");
      _liveButtons.AddBuyButton("upsell.buy");
      _liveButtons.AddBuyButton("leaderboardtrial.buy");
    }

    /// <summary>
    /// Called when [push main back].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushMainBack(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      ShowTitleScreen();
    }

    /// <summary>
    /// Called when [push leaderboards].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushLeaderboards(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      _leaderboardScreeen.OnActivate(sender, ref args);
    }

    /// <summary>
    /// Called when [how to play].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushHowToPlay(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      _howToPlayScreen.Activate();
    }

    /// <summary>
    /// Called when [settings].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushSettings(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      _settingsScreen.Activate();
    }

    /// <summary>
    /// Called when [push cheat].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushCheat(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      _enterCheatCodeScreen.OnActivate(sender, ref args);
    }

    /// <summary>
    /// Called when [select level].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushSelectLevel(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      _levelSelectScreen.Activate();
    }

    /// <summary>
    /// Called when [show story].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="show">if set to <c>true</c> [show].</param>
    private void OnShowStory(GUIGroup sender, bool show)
    {
      // Only showing the group refreshes it. Hiding it changes nothing.
      if (!show)
        return;

      // Without an active story, continue and the progress fields are disabled, and focus goes to
      // "new game".
      bool isActive = Owner.GameStatistic.StoryProgress.IsActive;

      GUIWidget continueWidget = _manager.GetWidget("story.continue");
      if (continueWidget != null)
      {
        continueWidget.Enabled = isActive;
      }

      GUITextWidget progressValue = _manager.GetWidget("story.progress.value") as GUITextWidget;
      if (progressValue != null)
      {
        progressValue.Enabled = isActive;
        if (isActive)
        {
          progressValue.ComposedText = string.Format(
            Singleton<LOC>.Instance["loc_story_progress_value"],
            Owner.GameStatistic.StoryProgress.PercentageProgress);
        }
      }

      GUITextWidget levelValue = _manager.GetWidget("story.levelname.value") as GUITextWidget;
      if (levelValue != null)
      {
        levelValue.Enabled = isActive;
        if (isActive)
        {
          // The level's Name is used as a localisation key, not shown directly.
          levelValue.ComposedText = Singleton<LOC>.Instance[
            GameWorldInfo.GetInfo(Owner.GameStatistic.StoryProgress.LevelNr).Name];
        }
      }

      // The focus is groups dependent, so we need to manually set the default focus on
      // every activation, of the group instance is a shared instance.
      GUIGroup group = _manager.GetGroup("story");
      if (group != null)
      {
        if (isActive)
        {
          // The focus is set again on every show, because the group instance keeps its focus
          // between activations.
          group.TryChangeFocus("story.continue", true);
        }
        else
        {
          group.TryChangeFocus("story.newgame", true);
        }
      }
    }

    /// <summary>
    /// Called when [push new story impl].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    /// <param name="difficulty">The difficulty.</param>
    private void OnPushNewStoryImpl(GUIWidget sender, ref GUIWidgetClickEventArgs args, GameDifficulty difficulty)
    {
      // A new story resets the progress and always starts at level 0, whatever level was reached
      // before.
      Owner.GameStatistic.StoryProgress.NewStory();
      Owner.GameStatistic.GameMode = GameMode.Story;
      Owner.GameStatistic.GameDifficulty = difficulty;

      LoadLevel(0);
    }

    /// <summary>
    /// Called when [push new story easy].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushNewStoryEasy(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      OnPushNewStoryImpl(sender, ref args, GameDifficulty.Easy);
    }

    /// <summary>
    /// Called when [push new story normal].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushNewStoryNormal(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      OnPushNewStoryImpl(sender, ref args, GameDifficulty.Normal);
    }

    /// <summary>
    /// Called when [push new story hard].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushNewStoryHard(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      OnPushNewStoryImpl(sender, ref args, GameDifficulty.Hard);
    }

    /// <summary>
    /// Called when [push continue story impl].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    /// <param name="difficulty">The difficulty.</param>
    private void OnPushContinueStoryImpl(GUIWidget sender, ref GUIWidgetClickEventArgs args, GameDifficulty difficulty)
    {
      // Continue resumes at the stored level number but takes the difficulty from the button
      // pressed, not from the earlier run.
      int levelNr = Owner.GameStatistic.StoryProgress.LevelNr;

      Owner.GameStatistic.GameMode = GameMode.Story;
      Owner.GameStatistic.GameDifficulty = difficulty;

      LoadLevel(levelNr);
    }

    /// <summary>
    /// Called when [push continue story easy].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushContinueStoryEasy(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      OnPushContinueStoryImpl(sender, ref args, GameDifficulty.Easy);
    }

    /// <summary>
    /// Called when [push continue story normal].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushContinueStoryNormal(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      OnPushContinueStoryImpl(sender, ref args, GameDifficulty.Normal);
    }

    /// <summary>
    /// Called when [push continue story hard].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushContinueStoryHard(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      OnPushContinueStoryImpl(sender, ref args, GameDifficulty.Hard);
    }

    /// <summary>
    /// Called when [push new story].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushNewStory(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      // Only ask the user whether he really wants to start a new story when he's got
      // another one in progress already. Otherwise go straight to the new story.
      if (!Owner.GameStatistic.StoryProgress.IsActive)
      {
        // Setting TargetGroup replaces the group the button would push, so with no story in
        // progress the confirmation is skipped.
        args.TargetGroup = "newstory";
      }
   }

    /// <summary>
    /// Called when [guest profile message box input].
    /// </summary>
    /// <param name="result">The result.</param>
    private void OnGuestProfileMessageBoxInput(IAsyncResult result)
    {
    }

    /// <summary>
    /// Called when [update title screen].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="gameTime">The game time.</param>
    private void OnUpdateTitleScreen(GUIGroup sender, GameTime gameTime)
    {
      // A logical player hasn't been set as active until the continue button has been pressed...
      // So we check which PlayerIndex is pressing a button.
      for (PlayerIndex pIndex = PlayerIndex.One; pIndex <= PlayerIndex.Four; ++pIndex)
      {
        if (GamePad.GetState(pIndex).Buttons.A == ButtonState.Pressed ||
            GamePad.GetState(pIndex).Buttons.Start == ButtonState.Pressed)
        {
          if (!Singleton<GuideProxy>.Instance.IsSignedIn(pIndex))
          {
            // A pad that is not signed in only opens the sign-in prompt. The player is picked up
            // on a later frame once signed in.
            Singleton<GuideProxy>.Instance.ShowSignIn(1, false);
          }
          else if (Singleton<GuideProxy>.Instance.IsGuest(pIndex))
          {
            // Guest profiles are not taken as the active player. The callback does nothing, so the
            // title screen stays up after the box is closed.
            Singleton<GuideProxy>.Instance.BeginShowMessageBox(
              "Face-Plant Adventures",
              Singleton<LOC>.Instance["loc_savegame_guest"],
              new string[] { Singleton<LOC>.Instance["loc_profile_ok"] },
              0, MessageBoxIcon.None, OnGuestProfileMessageBoxInput, this);
          }
          else
          {
            Singleton<LogicalPlayerHandler>.Instance.SetActivePlayer(pIndex);

            Singleton<Savegame>.Instance.Enabled = true;

            // Each sign-in gets a fresh statistic, so nothing carries over from a previous player
            // before the savegame is loaded.
            Owner.GameStatistic = new GameStatistic(Owner, Owner.GameWorldInfoCollection);

            // Both flags are reset before "savegameinit" is pushed, so its update handler starts a
            // fresh exists, load or save cycle for this player.
            _savegameInited = false;
            _savegameCompleted = false;

            HashString nextGroupName = "savegameinit";

            // Allow us to skip the savegame handling during debugging.
            if (Commandline.GetBool("-NoSavegame", false))
            {
              nextGroupName = "main";
              Owner.GameStatistic.BeginLeaderboard();
              Singleton<MusicPlayer>.Instance.Play(_manager.Music, true);
            }
            _manager.PushGroup(nextGroupName);
          }
          // This returns after the first pad found pressing A or Start, so a single pad is handled
          // per frame even when several are pressed.
          return;
        }
      }
    }

    /// <summary>
    /// Called when [show complete savegame init].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="show">if set to <c>true</c> [show].</param>
    private void OnShowCompleteSavegameInit(GUIGroup sender, bool show)
    {
      if (show)
      {
        // The pad index comes from logical player one, which OnUpdateTitleScreen assigned just
        // before pushing this group.
        PlayerIndex index = Singleton<LogicalPlayerHandler>.Instance[LogicalPlayerIndex.One];
        Singleton<Savegame>.Instance.Initialize(Owner, index);
      }
   }

    /// <summary>
    /// Called when [update savegame init].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="gameTime">The game time.</param>
    private void OnUpdateSavegameInit(GUIGroup sender, GameTime gameTime)
    {
      // OnUpdateSavegameInit runs every frame. This flag ensures ExistsAsync is issued once per
      // sign-in, after the savegame reports ready.
      if (Singleton<Savegame>.Instance.IsReady && !_savegameInited)
      {
        _savegameInited = true;
        Singleton<Savegame>.Instance.ExistsAsync(SavegameFileExistsCompleted);
      }

      // This flag is set from the async load or save callback. The group switch happens here, on
      // the update path, instead of inside that callback.
      if (_savegameCompleted)
      {
        _manager.PopGroup();

        // The init group is replaced rather than stacked. Trial players get the trial notice, and
        // full players get the info screen.
        if (Singleton<GuideProxy>.Instance.IsTrialMode)
          _manager.PushGroup("savegametrial");
        else
          _manager.PushGroup("savegameinfo");
      }
    }

    /// <summary>
    /// Savegames the file exists completed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="EasyStorage.FileExistsCompletedEventArgs"/> instance containing the event data.</param>
    private void SavegameFileExistsCompleted(object sender, EasyStorage.FileExistsCompletedEventArgs args)
    {
      // An existing file is loaded. Otherwise a new statistic takes the profile's preferred
      // difficulty and is written out, and both paths end in SavegameLoadOrSaveCompleted.
      if (args.Result)
      {
        Singleton<Savegame>.Instance.LoadAsync(SavegameLoadOrSaveCompleted);
      }
      else
      {
        // The preferred difficulty is read for the pad mapped to logical player one, the one set
        // active on the title screen.
        Owner.GameStatistic.GameDifficulty = Singleton<GuideProxy>.Instance.PreferredDifficulty(Singleton<LogicalPlayerHandler>.Instance[LogicalPlayerIndex.One]);
        Singleton<Savegame>.Instance.SaveAsync(SavegameLoadOrSaveCompleted);
      }
    }

    /// <summary>
    /// Savegames the load or save completed.
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="EasyStorage.FileActionCompletedEventArgs"/> instance containing the event data.</param>
    private void SavegameLoadOrSaveCompleted(object sender, EasyStorage.FileActionCompletedEventArgs args)
    {
      // This marks completion for OnUpdateSavegameInit and applies the loaded or freshly created
      // config. It also starts the leaderboard and the music, which the -NoSavegame path has to do
      // itself.
      _savegameCompleted = true;
      Owner.GameStatistic.Config.Apply(Owner);
      Owner.GameStatistic.BeginLeaderboard();
      Singleton<MusicPlayer>.Instance.Play(_manager.Music, true);
   }

    /// <summary>
    /// Called when [push savegame OK].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushSavegameOK(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      if (Owner.GameStatistic.Config.FirstBoot)
      {
        _firstBootSafeareaScreen.Activate();
        // On first boot the safe-area screen is inserted instead of the button's default target.
        args.TargetGroup = "safearea";
      }
    }

    /// <summary>
    /// Called when [update savegame trial].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="gameTime">The game time.</param>
    private void OnUpdateSavegameTrial(GUIGroup sender, GameTime gameTime)
    {
      // Buying the game while the trial notice is shown swaps it for the info screen.
      if (!Singleton<GuideProxy>.Instance.IsTrialMode)
      {
        _manager.PopGroup();
        _manager.PushGroup("savegameinfo");
      }
    }

    /// <summary>
    /// Called when [push upsell OK].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushUpsellOK(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      // Confirming the upsell exits the game.
      Owner.ExitGame();
    }

    /// <summary>
    /// Called when [update buy game].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="gameTime">The game time.</param>
    private void OnUpdateBuyGame(GUIGroup sender, GameTime gameTime)
    {
      if (!Singleton<GuideProxy>.Instance.IsTrialMode)
      {
        // Once the game is no longer a trial, everything above "main" is popped.
        _manager.PopUntilGroup("main");
      }
    }

    /// <summary>
    /// Called when [show credits].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="show">if set to <c>true</c> [show].</param>
    private void OnShowCredits(GUIGroup sender, bool show)
    {
      if (show)
      {
        _creditsScreen.Activate();
      }
    }

    /// <summary>
    /// Called when [update credits].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="gameTime">The game time.</param>
    private void OnUpdateCredits(GUIGroup sender, GameTime gameTime)
    {
      _creditsScreen.Update(gameTime);
    }

    /// <summary>
    /// Called when [push return to arcade].
    /// </summary>
    /// <param name="sender">The sender.</param>
    /// <param name="args">The <see cref="GUIWidgetClickEventArgs"/> instance containing the event data.</param>
    private void OnPushReturnToArcade(GUIWidget sender, ref GUIWidgetClickEventArgs args)
    {
      if (!Singleton<GuideProxy>.Instance.IsTrialMode)
      {
        // An empty target keeps a group from being pushed while the game exits. In trial mode the
        // button's default target applies.
        args.TargetGroup = HashString.Empty;
        Owner.ExitGame();
      }
    }

    /// <summary>
    /// Starts the freeplay game.
    /// </summary>
    /// <param name="difficulty">The difficulty.</param>
    private void StartFreeplayGame(GameDifficulty difficulty)
    {
      Owner.GameStatistic.GameMode = GameMode.Freeplay;
      Owner.GameStatistic.GameDifficulty = difficulty;

      LoadLevel(_selectedLevelIndex);
    }

    /// <summary>
    /// Starts the game.
    /// </summary>
    /// <param name="levelNr">The level Nr.</param>
    private void LoadLevel(int levelNr)
    {
      // The menu music is stopped before the slow fade to the loader, which gets the level's UID.
      Singleton<MusicPlayer>.Instance.Stop();

      LoaderData data = new LoaderData();
      data.Part = LoaderData.GamePart.Ingame;
      // _worlds is indexed by level number, so levelNr must be a valid index into the collection.
      data.FileName = _worlds[levelNr].UID;

      Owner.Switch("loader", data, null,
                          GameStateTransitionPreset.CreateSlowFadeIn(Owner.GraphicsDevice), GameStateTransitionPreset.CreateSlowFadeOut(Owner.GraphicsDevice));
    }

    /// <summary>
    /// Shows the level stats.
    /// </summary>
    /// <param name="levelNr">The level Nr.</param>
    private void ShowLevelStats(int levelNr)
    {
      GameWorldInfo worldInfo = _worlds[levelNr];
      GameStatistic.WorldStatistic worldStat = Owner.GameStatistic.FindWorldStatistic(worldInfo.UID);

      GUIHelperLevelStats stats = new GUIHelperLevelStats(_manager, worldInfo, worldStat);
      // Level numbers are zero-based, while widget names start at 1. For example, levelNr 0
      // updates "level1".
      stats.Update(string.Format("level{0}", levelNr + 1), "difficulty");
    }

    /// <summary>
    /// Determines whether [is level locked] [the specified level Nr].
    /// </summary>
    /// <param name="levelNr">The level Nr.</param>
    /// <returns>
    /// <c>true</c> if [is level locked] [the specified level Nr]; otherwise, <c>false</c>.
    /// </returns>
    private bool IsLevelLocked(int levelNr)
    {
      GameWorldInfo worldInfo = _worlds[levelNr];
      GameStatistic.WorldStatistic worldStat = Owner.GameStatistic.FindWorldStatistic(worldInfo.UID);
      // A level with no statistic counts as locked, the same as one whose statistic is marked
      // locked.
      if ((worldStat == null) || worldStat.Locked)
      {
        return true;
      }

      return false;
    }

#endregion 
  }
}
