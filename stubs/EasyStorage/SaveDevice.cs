// SKELETON (generated): replace with the real stand-in
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Protein.Graphics;
using System.Drawing.Design;

namespace EasyStorage {
public abstract partial class SaveDevice : IGameComponent {
	public void Initialize() { throw new NotImplementedException(); }
	public bool Enabled { get; set; }
	public bool IsBusy { get; set; }
	public bool IsReady { get; set; }
	public event EventHandler<SaveDeviceEventArgs> DeviceSelectorCanceled;
	public event EventHandler<SaveDeviceEventArgs> DeviceDisconnected;
	public event SaveCompletedEventHandler SaveCompleted;
	public event LoadCompletedEventHandler LoadCompleted;
	public event FileExistsCompletedEventHandler FileExistsCompleted;
	public void PromptForDevice() { throw new NotImplementedException(); }
	public void SaveAsync(string container, string file, FileAction action) { throw new NotImplementedException(); }
	public void LoadAsync(string container, string file, FileAction action) { throw new NotImplementedException(); }
	public void FileExistsAsync(string container, string file) { throw new NotImplementedException(); }
}
}
