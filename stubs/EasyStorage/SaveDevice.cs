// Stands in for EasyStorage's SaveDevice and PlayerSaveDevice: files in containers (folders) under a save folder on disk
// (SaveDevice.Folder, settable; tests point it at a temporary folder). The file work runs on a worker thread; each
// completion event is raised on the game thread in the component's next Update.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.GamerServices;

namespace EasyStorage {
/// <summary>Saves and loads files asynchronously.</summary>
public abstract class SaveDevice : IGameComponent, IUpdateable {
	readonly ConcurrentQueue<Action> _completed = new ConcurrentQueue<Action>();
	int _pending;
	bool _selected, _enabled = true;

	/// <summary>The folder that holds the saves; by default the user's data folder (made when missing).</summary>
	public static string Folder { get; set; } = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "FacePlantAdventures");

	/// <summary>The folder of this device's containers.</summary>
	protected abstract string RootPath { get; }

	public void Initialize() { }

	public bool Enabled {
		get { return _enabled; }
		set { if (_enabled != value) { _enabled = value; if (EnabledChanged != null) EnabledChanged(this, EventArgs.Empty); } }
	}
	public int UpdateOrder { get { return 0; } }
	public event EventHandler<EventArgs> EnabledChanged;
	public event EventHandler<EventArgs> UpdateOrderChanged { add { } remove { } }

	/// <summary>An operation is under way (until its completion event was raised).</summary>
	public bool IsBusy { get { return _pending > 0; } }
	/// <summary>A device is chosen and no operation is under way.</summary>
	public bool IsReady { get { return _selected && !IsBusy; } }

	/// <summary>Raised when the player cancels choosing a device (a folder needs no choosing, so never).</summary>
	public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
	/// <summary>Raised when the device goes away (a folder stays, so never).</summary>
	public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
	public event SaveCompletedEventHandler SaveCompleted;
	public event LoadCompletedEventHandler LoadCompleted;
	public event FileExistsCompletedEventHandler FileExistsCompleted;

	/// <summary>Chooses the device: the save folder.</summary>
	public void PromptForDevice() { _selected = true; }

	public void SaveAsync(string container, string file, FileAction action) {
		string path = PathOf(container, file);
		Run(() => {
			Directory.CreateDirectory(Path.GetDirectoryName(path));
			using (var stream = File.Create(path + ".tmp")) action(stream);
			File.Move(path + ".tmp", path, true);
		}, e => { if (SaveCompleted != null) SaveCompleted(this, new FileActionCompletedEventArgs(e, null)); });
	}

	public void LoadAsync(string container, string file, FileAction action) {
		string path = PathOf(container, file);
		Run(() => { using (var stream = File.OpenRead(path)) action(stream); },
			e => { if (LoadCompleted != null) LoadCompleted(this, new FileActionCompletedEventArgs(e, null)); });
	}

	public void FileExistsAsync(string container, string file) {
		string path = PathOf(container, file);
		bool exists = false;
		Run(() => exists = File.Exists(path),
			e => { if (FileExistsCompleted != null) FileExistsCompleted(this, new FileExistsCompletedEventArgs(e, exists, null)); });
	}

	/// <summary>Raises the events of the operations that ended.</summary>
	public void Update(GameTime gameTime) {
		Action raise;
		while (_completed.TryDequeue(out raise)) {
			_pending--;
			raise();
		}
	}

	string PathOf(string container, string file) {
		return Path.Combine(RootPath, Clean(container), Clean(file));
	}

	/// <summary>A name made safe as one file or folder name.</summary>
	protected static string Clean(string name) {
		foreach (char c in Path.GetInvalidFileNameChars()) name = (name ?? string.Empty).Replace(c, '_');
		return string.IsNullOrWhiteSpace(name) ? "_" : name;
	}

	void Run(Action work, Action<Exception> completed) {
		_pending++;
		Task.Run(() => {
			Exception error = null;
			try { work(); } catch (Exception e) { error = e; }
			_completed.Enqueue(() => completed(error));
		});
	}
}

/// <summary>The saves of the profile signed in on a pad, in a folder of its own under SaveDevice.Folder.</summary>
public class PlayerSaveDevice : SaveDevice {
	public PlayerSaveDevice(PlayerIndex p) { Player = p; }

	public PlayerIndex Player { get; private set; }

	protected override string RootPath {
		get {
			SignedInGamer gamer = Gamer.SignedInGamers[Player];
			return Path.Combine(Folder, Clean(gamer != null ? gamer.Gamertag : "Player" + ((int)Player + 1)));
		}
	}
}
}
