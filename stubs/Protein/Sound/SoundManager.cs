// Stands in for the Protein engine's per-world sound player (GameWorld.Sounds): plays XACT cues of the world's sound bank
// by name, positioned against one listener, with a pool of emitters. Without a sound bank (the shipped content has no
// wave or sound banks) no cue exists: Play does nothing and CreateInstance gives null, which the callers check.
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;

namespace Protein {
/// <summary>Plays a world's sounds.</summary>
public class SoundManager {
	readonly Stack<AudioEmitter> _emitters = new Stack<AudioEmitter>();

	/// <param name="bank">The cues to play, or null for none.</param>
	public SoundManager(SoundBank bank = null) {
		Bank = bank;
		Listener = new AudioListener();
	}

	public SoundBank Bank { get; private set; }
	/// <summary>Where the world is heard from (the world moves it with its camera).</summary>
	public AudioListener Listener { get; private set; }

	/// <summary>Plays a cue once, if the bank has it.</summary>
	public void Play(HashString name) {
		Cue cue = CreateInstance(name);
		if (cue != null) cue.Play();
	}

	/// <summary>A cue to play and control, or null when there is none of that name.</summary>
	public Cue CreateInstance(HashString name) {
		if (Bank == null || HashString.IsNullOrEmpty(name)) return null;
		try {
			return Bank.GetCue(name.ToString());
		} catch (System.ArgumentException) {
			return null;
		}
	}

	public AudioEmitter ObtainEmitter() { return _emitters.Count > 0 ? _emitters.Pop() : new AudioEmitter(); }
	public void RecycleEmitter(AudioEmitter e) { if (e != null) _emitters.Push(e); }
}

/// <summary>Keeps an emitter on its object.</summary>
public static class AudioEmitterHelper {
	/// <summary>Puts the emitter at the object's position (world units, z = 0).</summary>
	public static void Update(AudioEmitter e, GameObject o) {
		e.Position = new Vector3(o.Position, 0f);
	}
}
}
