// Stands in for the Protein engine's rumble: vibration definitions are objects of the vibration world (Content/Levels/
// vibration), looked up by UID through IVibrationDataService; each world's VibrationPlayer (GameWorld.Vibrations) plays
// them, and VibrationManager sums what plays in a frame and applies it, scaled by the settings' intensity, to the pad.
using System;
using System.Collections.Generic;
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

/// <summary>A world's playing vibrations (GameWorld.Vibrations); the world updates it every frame.</summary>
public class VibrationPlayer {
	sealed class Playing { public Vibration Vibration; public float Elapsed; }

	readonly List<Playing> _playing = new List<Playing>();
	readonly IServiceProvider _services;

	/// <param name="services">Where the IVibrationDataService is found (the game's services).</param>
	public VibrationPlayer(IServiceProvider services) { _services = services; }

	public int ActiveCount { get { return _playing.Count; } }

	/// <summary>Starts the vibration of that name, if there is one.</summary>
	public void Play(HashString name) {
		var data = _services != null ? _services.GetService(typeof(IVibrationDataService)) as IVibrationDataService : null;
		Vibration v = data != null && !HashString.IsNullOrEmpty(name) ? data.Find(name) : null;
		if (v != null) _playing.Add(new Playing { Vibration = v });
	}

	/// <summary>Stops every vibration.</summary>
	public void Reset() { _playing.Clear(); }

	/// <summary>Advances the vibrations, drops ended ones and hands the rest to the VibrationManager for this frame.</summary>
	public void Update(GameTime gameTime) {
		float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
		for (int i = _playing.Count - 1; i >= 0; i--) {
			Playing p = _playing[i];
			if (p.Elapsed >= p.Vibration.Duration) { _playing.RemoveAt(i); continue; }
			p.Elapsed += ms;
			VibrationManager.Instance.Add(p.Vibration.LeftMotor, p.Vibration.RightMotor);
		}
	}
}

/// <summary>Collects a frame's vibrations (Reset at the start of the frame, Apply at its end) and drives the pad.</summary>
public class VibrationManager : Singleton<VibrationManager> {
	float _left, _right, _appliedLeft = -1f, _appliedRight = -1f;

	/// <summary>The settings' rumble strength, 0..1.</summary>
	public float Intensity { get; set; } = 1f;

	public void Reset() { _left = _right = 0f; }

	/// <summary>Adds motor strengths for this frame.</summary>
	public void Add(float left, float right) { _left += left; _right += right; }

	/// <summary>Sends this frame's motor strengths, scaled by Intensity, to the logical player's pad when they changed.</summary>
	public void Apply() {
		float left = MathHelper.Clamp(_left * Intensity, 0f, 1f), right = MathHelper.Clamp(_right * Intensity, 0f, 1f);
		if (left == _appliedLeft && right == _appliedRight) return;
		_appliedLeft = left; _appliedRight = right;
		GamePad.SetVibration(LogicalPlayerHandler.Instance[LogicalPlayerIndex.One], left, right);
	}
}
}
