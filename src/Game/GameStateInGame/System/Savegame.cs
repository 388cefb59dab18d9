using Microsoft.Xna.Framework;
using EasyStorage;
using Protein;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System;

namespace Game
{
  /// <summary>
  /// Singleton around an EasyStorage SaveDevice that loads and saves the GameStatistic in one file.
  /// Each async call stores one caller handler, and its completion handler unsubscribes itself.
  /// </summary>
  public class Savegame : Singleton<Savegame>
  {
    public enum SavegameState
    {
      None,
      Loading,
      Saving
    }

    /// <summary>
    /// Loading and saving are padded to at least this long, so the busy indicator stays up.
    /// </summary>
    private const int MINIMUM_LOADING_MS = 2000; // 2s
    private const int MINIMUM_SAVING_MS = 2000; // 2s
    private const string FileName = "savegame.dat";

    /// <summary>
    /// the SaveDevice for loading and saving savegames.
    /// </summary>
    private SaveDevice _saveDevice;

    /// <summary>
    /// backup of the last active FileExistsCompletedEventHandler.
    /// </summary>
    private FileExistsCompletedEventHandler _fileExistsCompletedHandler;

    /// <summary>
    /// backup of the last active LoadCompletedEventHandler.
    /// </summary>
    private LoadCompletedEventHandler _loadCompletedHandler;

    /// <summary>
    /// backup of the last active SaveCompletedEventHandler.
    /// </summary>
    private SaveCompletedEventHandler _saveCompletedHandler;

    /// <summary>
    /// the game instance.
    /// </summary>
    private Microsoft.Xna.Framework.Game _game;

    /// <summary>
    /// stopwatch used to measure the time spent in loading/saving.
    /// </summary>
    private Stopwatch _stopWatch = new Stopwatch();

    /// <summary>
    /// Gets/sets whether the savegame is enabled. If not, no saving procedure will be done.
    /// </summary>
    public bool Enabled
    {
      // Without a device, for example under -NoSavegame, Enabled, IsBusy and IsReady report false,
      // and setting Enabled does nothing.
      get { return _saveDevice != null ? _saveDevice.Enabled : false; }
      set { if (_saveDevice != null) { _saveDevice.Enabled = value; } }
    }

    /// <summary>
    /// Gets whether the savegame is busy (e.g. saving, loading, etc.)
    /// </summary>
    public bool IsBusy
    {
      get { return _saveDevice != null ? _saveDevice.IsBusy : false; }
    }

    /// <summary>
    /// Gets whether the savegame is ready to load/save (e.g. not busy, has a device selected, etc).
    /// </summary>
    public bool IsReady
    {
      get { return _saveDevice != null ? _saveDevice.IsReady : false; }
    }

    /// <summary>
    /// Gets the current state of the savegame.
    /// </summary>
    public SavegameState State { get; set; }

    /// <summary>
    /// Gets the container name for the savegame.
    /// </summary>
    public String ContainerName
    {
      get
      {
        // Taken from the localization table on every call.
        return Singleton<LOC>.Instance["loc_savegame_name"];
      }
    }


    /// <summary>
    /// initializes the savegame via the specified game instance and player index.
    /// </summary>
    /// <param name="game">game instance</param>
    /// <param name="playerIndex">player index</param>
    public void Initialize(Microsoft.Xna.Framework.Game game, PlayerIndex playerIndex)
    {
      // disable savegame if specified via commandline
      if (Commandline.GetBool("-NoSavegame", false))
      {
        // The device stays null, so load, save and exists calls return at once and their handlers
        // never fire.
        return;
      }

      // if device is existent, remove it from the game components and set the reference to null
      if (_saveDevice != null)
      {
        // Calling this again replaces the previous device, for example for another player index.
        game.Components.Remove(_saveDevice);
        _saveDevice = null;
      }

      // set game reference
      _game = game;

      // create save device for the player
      _saveDevice = new PlayerSaveDevice(playerIndex);

      // add save device as game component
      game.Components.Add(_saveDevice);

      // listen for events
      _saveDevice.DeviceSelectorCanceled += (s, e) => { e.Response = SaveDeviceEventResponse.Force; };
      // A Force response makes the player select a device again instead of continuing without one.
      _saveDevice.DeviceDisconnected += (s, e) => { e.Response = SaveDeviceEventResponse.Force; };

      // tell Easy Storage that we want to give the user a chance to select a device (if a prompt is required) before any file IO.
      _saveDevice.PromptForDevice();
    }

    /// <summary>
    /// If the device is missing, not ready or disabled, this returns silently and handler is never
    /// called.
    /// </summary>
    public void LoadAsync(LoadCompletedEventHandler handler)
    {
      // save device must exist, must be ready and must be enabled
      if (_saveDevice == null || !IsReady || !Enabled)
      {
        return;
      }

      _stopWatch.Restart();
      State = SavegameState.Loading;
      _loadCompletedHandler = handler;
      // Subscribed before the load starts so completion cannot be missed.
      // LoadAsyncCompletedHandler unsubscribes it.
      _saveDevice.LoadCompleted += LoadAsyncCompletedHandler;
      _saveDevice.LoadAsync(ContainerName, FileName, stream =>
        {
          // create new adapter
          using (var binaryReader = new BinaryReaderAdapter(new BinaryReader(stream)))
          {
            var gameStatisticService = (IGameStatisticService)_game.Services.GetService(typeof(IGameStatisticService));
            if (gameStatisticService != null)
            {
              // Any read failure replaces the statistic with a fresh one, using world info when
              // that service exists. The failure is not passed on to the handler.
              try
              {
                gameStatisticService.GameStatistic.Load(binaryReader);
              }
              catch
              {
                // create a new one if failed. Could happen if the data slightly changed since last version.
                var gameWorldInfoService = _game.Services.GetService(typeof(IGameWorldInfoService)) as IGameWorldInfoService;
                if (gameWorldInfoService != null)
                {
                  gameStatisticService.GameStatistic = new GameStatistic(_game, gameWorldInfoService.GameWorldInfoCollection);
                }
                else
                {
                  gameStatisticService.GameStatistic = new GameStatistic(_game);
                }
              }
            }
          }

          // make sure loading lasts MINIMUM_LOADING_MS
          int delta = MINIMUM_LOADING_MS - (int)_stopWatch.ElapsedMilliseconds;

          // only delay thread if delta is valid
          if (delta > 100 && delta <= MINIMUM_LOADING_MS)
          {
            Thread.Sleep(delta);
          }
        });
    }

    private void LoadAsyncCompletedHandler(object sender, FileActionCompletedEventArgs args)
    {
      // dispatch already registered handler
      if (_loadCompletedHandler != null)
      {
        _loadCompletedHandler(sender, args);
      }

      // clear reference
      _loadCompletedHandler = null;

      // remove load completed event
      _saveDevice.LoadCompleted -= LoadAsyncCompletedHandler;
      // Reset only after the caller's handler ran, so that handler still sees Loading.
      State = SavegameState.None;
    }

    public void SaveAsync(SaveCompletedEventHandler handler = null)
    {
      // save device must exist, must be ready and must be enabled
      if (_saveDevice == null || !IsReady || !Enabled)
      {
        return;
      }

      _stopWatch.Restart();
      State = SavegameState.Saving;
      _saveCompletedHandler = handler;
      _saveDevice.SaveCompleted += SaveAsyncCompletedHandler;
      _saveDevice.SaveAsync(ContainerName, FileName, stream =>
        {
          using (var binaryWriter = new BinaryWriterAdapter(new BinaryWriter(stream)))
          {
            var gameStatisticService = (IGameStatisticService)_game.Services.GetService(typeof(IGameStatisticService));
            if (gameStatisticService != null)
            {
              // Without a statistic service, nothing is written to the stream.
              gameStatisticService.GameStatistic.Save(binaryWriter);
            }
          }

          // make sure saving lasts MINIMUM_SAVING_MS
          int delta = MINIMUM_SAVING_MS - (int)_stopWatch.ElapsedMilliseconds;

          // only delay thread if delta is valid
          if (delta > 100 && delta <= MINIMUM_SAVING_MS)
          {
            Thread.Sleep(delta);
          }
        });
    }

    private void SaveAsyncCompletedHandler(object sender, FileActionCompletedEventArgs args)
    {
      // dispatch already registered handler
      if (_saveCompletedHandler != null)
      {
        _saveCompletedHandler(sender, args);
      }

      // clear reference
      _saveCompletedHandler = null;

      // remove save completed event
      _saveDevice.SaveCompleted -= SaveAsyncCompletedHandler;
      State = SavegameState.None;
    }

    /// <summary>
    /// Requires readiness but not Enabled, and leaves State unchanged.
    /// </summary>
    public void ExistsAsync(FileExistsCompletedEventHandler handler)
    {
      // save device must exist and must be ready
      if (_saveDevice == null || !_saveDevice.IsReady)
      {
        return;
      }

      _fileExistsCompletedHandler = handler;
      _saveDevice.FileExistsCompleted += ExistsAsyncCompletedHandler;
      _saveDevice.FileExistsAsync(ContainerName, FileName);
    }

    private void ExistsAsyncCompletedHandler(object sender, FileExistsCompletedEventArgs args)
    {
      if (_fileExistsCompletedHandler != null)
      {
        _fileExistsCompletedHandler(sender, args);
      }

      // clear reference
      _fileExistsCompletedHandler = null;

      // remove file exist completed event
      _saveDevice.FileExistsCompleted -= ExistsAsyncCompletedHandler;
    }
  }
}
