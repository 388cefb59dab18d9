// Stands in for EasyStorage's (a save-file library for XNA) completion events and device events.
using System;
using System.IO;

namespace EasyStorage {
/// <summary>Reads or writes a file's content.</summary>
public delegate void FileAction(Stream stream);
public delegate void SaveCompletedEventHandler(object sender, FileActionCompletedEventArgs e);
public delegate void LoadCompletedEventHandler(object sender, FileActionCompletedEventArgs e);
public delegate void FileExistsCompletedEventHandler(object sender, FileExistsCompletedEventArgs e);

/// <summary>The end of a file operation: the error it met (null when it succeeded).</summary>
public class FileActionCompletedEventArgs : EventArgs {
	public FileActionCompletedEventArgs(Exception error, object userState) { Error = error; UserState = userState; }
	public Exception Error { get; private set; }
	public object UserState { get; private set; }
}

/// <summary>The end of an existence check: whether the file exists.</summary>
public class FileExistsCompletedEventArgs : FileActionCompletedEventArgs {
	public FileExistsCompletedEventArgs(Exception error, bool result, object userState) : base(error, userState) { Result = result; }
	public bool Result { get; private set; }
}

/// <summary>What to do after the storage device was lost or not chosen.</summary>
public enum SaveDeviceEventResponse {
	/// <summary>Do nothing.</summary>
	Nothing,
	/// <summary>Ask the player to choose a device.</summary>
	Prompt,
	/// <summary>Make the player choose a device.</summary>
	Force,
}

/// <summary>A storage device event; handlers set the response.</summary>
public class SaveDeviceEventArgs : EventArgs {
	public SaveDeviceEventResponse Response { get; set; }
}
}
