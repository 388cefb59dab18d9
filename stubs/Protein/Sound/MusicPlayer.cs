// Stands in for the Protein engine's MusicPlayer: songs known by name (loaded from the music folder or added), played one
// at a time through MonoGame's MediaPlayer at the volume the settings allow.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Media;

namespace Protein {
/// <summary>Plays the game's music.</summary>
public class MusicPlayer : Singleton<MusicPlayer>, IGameComponent {
	readonly Dictionary<HashString, Song> _songs = new Dictionary<HashString, Song>();
	float _maxVolume = 1f;

	public void Initialize() { MediaPlayer.Volume = _maxVolume; }

	/// <summary>The song playing or paused, null when stopped.</summary>
	public Song ActiveSong { get; private set; }
	/// <summary>The music volume, 0..1.</summary>
	public float MaxMusicVolume {
		get { return _maxVolume; }
		set { _maxVolume = MathHelper.Clamp(value, 0f, 1f); MediaPlayer.Volume = _maxVolume; }
	}
	public TimeSpan PlayPosition { get { return ActiveSong != null ? MediaPlayer.PlayPosition : TimeSpan.Zero; } }

	public bool Contains(HashString name) { return _songs.ContainsKey(name); }
	public void Add(HashString name, Song song) { _songs[name] = song; }

	/// <summary>Loads the song of that name from the music folder, once.</summary>
	public void Load(HashString name, ContentManager content) {
		if (!Contains(name)) Add(name, content.Load<Song>(GameContentManager.CombineMusicPath(name.ToString())));
	}

	/// <summary>Plays a known song from its start; an unknown name stops the music.</summary>
	public void Play(HashString name, bool loop) {
		Song song;
		if (HashString.IsNullOrEmpty(name) || !_songs.TryGetValue(name, out song)) {
			Stop();
			return;
		}
		MediaPlayer.IsRepeating = loop;
		MediaPlayer.Volume = _maxVolume;
		MediaPlayer.Play(song);
		ActiveSong = song;
	}

	/// <summary>Plays a song unless it is already the one playing.</summary>
	public void Change(HashString name, bool loop) {
		Song song;
		if (ActiveSong != null && _songs.TryGetValue(name, out song) && song == ActiveSong && MediaPlayer.State != MediaState.Stopped) {
			MediaPlayer.IsRepeating = loop;
			return;
		}
		Play(name, loop);
	}

	public void Stop() {
		MediaPlayer.Stop();
		ActiveSong = null;
	}

	public void Pause() { if (MediaPlayer.State == MediaState.Playing) MediaPlayer.Pause(); }
	public void Resume() { if (MediaPlayer.State == MediaState.Paused) MediaPlayer.Resume(); }

	/// <summary>Stops the music and forgets every song.</summary>
	public void Clear() {
		Stop();
		_songs.Clear();
	}
}
}
