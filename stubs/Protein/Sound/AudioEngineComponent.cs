// Stands in for the Protein engine's XACT component: MonoGame's real XACT AudioEngine made from the game's settings file
// (its categories give the volumes and pause/stop groups the game uses), updated once a frame.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Protein {
/// <summary>Gives the game its XACT audio engine.</summary>
public interface IAudioEngineService {
	AudioEngine AudioEngine { get; }
}

/// <summary>Owns the XACT AudioEngine and updates it every frame.</summary>
public class AudioEngineComponent : IGameComponent, IUpdateable, IAudioEngineService, IDisposable {
	/// <param name="xgsPath">The settings file, relative to the program's folder; '\' or '/' separate folders.</param>
	public AudioEngineComponent(string xgsPath) {
		// MonoGame's TitleContainer resolves the path under the program's folder and turns '\' into the system's separator.
		AudioEngine = new AudioEngine(xgsPath);
	}

	public AudioEngine AudioEngine { get; private set; }

	public void Initialize() { }
	public void Update(GameTime gameTime) { AudioEngine.Update(); }
	public void Dispose() { AudioEngine.Dispose(); }

	public bool Enabled { get { return true; } }
	public int UpdateOrder { get { return 0; } }
	public event EventHandler<EventArgs> EnabledChanged { add { } remove { } }
	public event EventHandler<EventArgs> UpdateOrderChanged { add { } remove { } }
}
}
