// Stands in for the Protein engine's rumble: vibration definitions are objects of the vibration world, looked up by UID
// through IVibrationDataService; each world's VibrationPlayer (GameWorld.Vibrations) plays them for their duration, and
// VibrationManager sums what runs in a frame and applies it, scaled by the settings' intensity, to the pad.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;

namespace Protein {
/// <summary>A rumble: motor strengths (0..1) held for a duration. Its UID is the name the game plays it by.</summary>
public class Vibration : GameObject {
	/// <summary>The low-frequency (left) motor, 0..1.</summary>
	public float LeftMotor { get; set; }
	/// <summary>The high-frequency (right) motor, 0..1.</summary>
	public float RightMotor { get; set; }
	/// <summary>How long it lasts, in milliseconds.</summary>
	public float Duration { get; set; }
}

/// <summary>Finds vibration definitions by name.</summary>
public interface IVibrationDataService {
	/// <summary>The vibration of that name, or null.</summary>
	Vibration Find(HashString name);
}

/// <summary>The vibration definitions of the vibration world.</summary>
public class VibrationDataService : IVibrationDataService {
	readonly GameWorld _world;
	public VibrationDataService(GameWorld w) { _world = w; }
	public Vibration Find(HashString name) { return _world.FindByUID(name) as Vibration; }
}

/// <summary>A world's playing vibrations (GameWorld.Vibrations); the VibrationManager collects them every frame.</summary>
public class VibrationPlayer {
	sealed class Playing { public Vibration Vibration; public long Start; }

	readonly List<Playing> _playing = new List<Playing>();
	readonly IServiceProvider _services;

	/// <param name="services">Where the IVibrationDataService is found (the game's services).</param>
	public VibrationPlayer(IServiceProvider services) { _services = services; }

	/// <summary>The vibrations still running.</summary>
	public int ActiveCount { get { Prune(); return _playing.Count; } }

	/// <summary>Starts the vibration of that name, if there is one.</summary>
	public void Play(HashString name) {
		var data = _services != null ? _services.GetService(typeof(IVibrationDataService)) as IVibrationDataService : null;
		Vibration v = data != null && !HashString.IsNullOrEmpty(name) ? data.Find(name) : null;
		if (v == null) return;
		_playing.Add(new Playing { Vibration = v, Start = Stopwatch.GetTimestamp() });
		VibrationManager.Instance.Register(this);
	}

	/// <summary>Stops every vibration.</summary>
	public void Reset() { _playing.Clear(); }

	void Prune() { _playing.RemoveAll(p => Stopwatch.GetElapsedTime(p.Start).TotalMilliseconds >= p.Vibration.Duration); }

	/// <summary>Adds the running vibrations' motors; false when none runs any more.</summary>
	internal bool Collect(ref float left, ref float right) {
		Prune();
		foreach (Playing p in _playing) { left += p.Vibration.LeftMotor; right += p.Vibration.RightMotor; }
		return _playing.Count > 0;
	}
}

/// <summary>Drives the pad's motors: every frame (Reset at its start, Apply at its end) it sums what the worlds'
/// vibration players run and sends it, scaled by Intensity, to the logical player's pad.</summary>
public class VibrationManager : Singleton<VibrationManager> {
	readonly List<VibrationPlayer> _players = new List<VibrationPlayer>();
	float _left, _right, _appliedLeft = -1f, _appliedRight = -1f;

	/// <summary>The settings' rumble strength, 0..1.</summary>
	public float Intensity { get; set; } = 1f;

	internal void Register(VibrationPlayer player) { if (!_players.Contains(player)) _players.Add(player); }

	/// <summary>Starts the frame's sum.</summary>
	public void Reset() { _left = _right = 0f; }

	/// <summary>Sends the frame's motor strengths to the pad when they changed.</summary>
	public void Apply() {
		_players.RemoveAll(p => !p.Collect(ref _left, ref _right));
		float left = MathHelper.Clamp(_left * Intensity, 0f, 1f), right = MathHelper.Clamp(_right * Intensity, 0f, 1f);
		if (left == _appliedLeft && right == _appliedRight) return;
		_appliedLeft = left; _appliedRight = right;
		GamePad.SetVibration(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One], left, right);
	}
}
}
