// Stands in for the Protein engine's trails: key points that objects follow (elevators, enemies, hazards, powerups,
// teleporter targets), played once, looping, back and forth, or (PhysicTrail) ridden under gravity like a grind rail.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Protein {

/// <summary>How a trail is played.</summary>
public enum TrailMode {
	/// <summary>Stands at the first key.</summary>
	None,
	/// <summary>From the first key to the last, then stops.</summary>
	Once,
	/// <summary>Round and round: from the last key back to the first.</summary>
	Looping,
	/// <summary>Back and forth between first and last key.</summary>
	PingPong,
	/// <summary>A path of keys that is not travelled (teleporter targets).</summary>
	Path,
}

/// <summary>A trail as objects expose it.</summary>
public interface ITrail {
}

/// <summary>An object that follows a trail.</summary>
public interface TrailWanderer {
	/// <summary>The trail it follows.</summary>
	ITrail GetTrailInterface();
}

/// <summary>Key points travelled at constant speed in <see cref="Duration"/> milliseconds per pass.</summary>
public class Trail : ITrail {
	Vector2 _position;
	bool _started;
	float _time;

	/// <summary>Creates an empty trail of 2 s per pass.</summary>
	public Trail() {
		Keys = new List<Vector2>();
		Duration = 2000;
	}

	/// <summary>The key points in world coordinates.</summary>
	[ContentSerializer(Optional = true)]
	public List<Vector2> Keys { get; set; }

	/// <summary>Milliseconds for one pass from the first key to the last (or round, when looping).</summary>
	[ContentSerializer(Optional = true)]
	public float Duration { get; set; }

	/// <summary>Whether there are no keys.</summary>
	public bool Empty { get { return Keys.Count == 0; } }

	/// <summary>The first key.</summary>
	public Vector2 First { get { return Empty ? Vector2.Zero : Keys[0]; } }

	/// <summary>The last key.</summary>
	public Vector2 Last { get { return Empty ? Vector2.Zero : Keys[Keys.Count - 1]; } }

	/// <summary>Current position on the trail.</summary>
	public Vector2 Position {
		get { return _started ? _position : First; }
		protected set { _position = value; _started = true; }
	}

	/// <summary>Distance moved by the last update.</summary>
	public Vector2 Movement { get; protected set; }

	/// <summary>How the trail is being played.</summary>
	public TrailMode PlayMode { get; protected set; }

	/// <summary>Rectangle around the keys.</summary>
	public RectangleF Bounds {
		get {
			if (Empty) return new RectangleF(0, 0, 0, 0);
			Vector2 min = Keys[0], max = Keys[0];
			foreach (var k in Keys) {
				min = Vector2.Min(min, k);
				max = Vector2.Max(max, k);
			}
			return new RectangleF(min.X, min.Y, max.X - min.X, max.Y - min.Y);
		}
	}

	/// <summary>Starts playing from the first key.</summary>
	public void Play(TrailMode mode) {
		PlayMode = mode;
		_time = 0;
		Position = First;
		Movement = Vector2.Zero;
	}

	/// <summary>Advances the position and sets <see cref="Movement"/>.</summary>
	public virtual void Update(GameTime gt) {
		Vector2 old = Position;
		bool moving = PlayMode == TrailMode.Once || PlayMode == TrailMode.Looping || PlayMode == TrailMode.PingPong;
		if (moving && Keys.Count > 1 && Duration > 0) {
			_time += (float)gt.ElapsedGameTime.TotalMilliseconds;
			float t;
			if (PlayMode == TrailMode.Once) t = Math.Min(_time / Duration, 1f);
			else if (PlayMode == TrailMode.Looping) t = _time % Duration / Duration;
			else {
				float phase = _time % (2 * Duration) / Duration;
				t = phase <= 1 ? phase : 2 - phase;
			}
			Position = PointAt(t * Length(PlayMode == TrailMode.Looping), PlayMode == TrailMode.Looping);
		}
		Movement = Position - old;
	}

	/// <summary>Moves every key.</summary>
	public void Move(Vector2 d) {
		for (int i = 0; i < Keys.Count; i++) Keys[i] += d;
		if (_started) _position += d;
	}

	/// <summary>Copies keys and duration into <paramref name="t"/>.</summary>
	public void Copy(Trail t) {
		t.Keys = new List<Vector2>(Keys);
		t.Duration = Duration;
	}

	/// <summary>Removes every key and stops.</summary>
	public void Clear() {
		Keys.Clear();
		PlayMode = TrailMode.None;
		_started = false;
		Movement = Vector2.Zero;
	}

	/// <summary>Draws the keys and their connections.</summary>
	public void DrawDiagnostics() {
		for (int i = 0; i + 1 < Keys.Count; i++)
			Painter.DrawLine(PaintJobTransformMode.World, Keys[i], Keys[i + 1], 0, Color.Orange, PaintPass.Editor);
		foreach (var k in Keys) Painter.DrawPoint(PaintJobTransformMode.World, k, 4, 0, Color.Orange, PaintPass.Editor);
	}

	/// <summary>Length of the path, with the closing segment when <paramref name="closed"/>.</summary>
	protected float Length(bool closed) {
		float l = 0;
		for (int i = 0; i + 1 < Keys.Count; i++) l += Vector2.Distance(Keys[i], Keys[i + 1]);
		return closed && Keys.Count > 1 ? l + Vector2.Distance(Last, First) : l;
	}

	/// <summary>The point <paramref name="s"/> along the path; an open path is extended beyond its ends.</summary>
	protected Vector2 PointAt(float s, bool closed) {
		int n = Keys.Count;
		if (n == 0) return Vector2.Zero;
		if (n == 1) return Keys[0];
		int segments = closed ? n : n - 1;
		if (s < 0 && !closed) return Keys[0] + Direction(0) * s;
		for (int i = 0; i < segments; i++) {
			Vector2 a = Keys[i], b = Keys[(i + 1) % n];
			float l = Vector2.Distance(a, b);
			if (s <= l || (i == segments - 1 && !closed)) return l > 0 ? a + (b - a) * (s / l) : a;
			s -= l;
		}
		return Keys[0];
	}

	/// <summary>Unit direction of segment <paramref name="i"/>.</summary>
	protected Vector2 Direction(int i) {
		Vector2 d = Keys[i + 1] - Keys[i];
		return d == Vector2.Zero ? Vector2.Zero : Vector2.Normalize(d);
	}
}

/// <summary>A trail ridden under gravity from a point with a speed, as on a grind rail; keys run from left to right.</summary>
public class PhysicTrail : Trail {
	const float Gravity = 0.0025f;
	bool _riding;
	float _distance, _speed, _duration, _elapsed;

	/// <summary>Number of keys.</summary>
	public int Count { get { return Keys.Count; } }

	/// <summary>Whether the keys run from left to right.</summary>
	public bool IsLeftToRight {
		get {
			for (int i = 0; i + 1 < Keys.Count; i++)
				if (Keys[i + 1].X < Keys[i].X) return false;
			return true;
		}
	}

	/// <summary>Whether the rider has left either end of the trail or its time is up.</summary>
	public bool IsOutOfRange { get; private set; }

	/// <summary>Starts a ride at the point of the trail nearest <paramref name="start"/>, with a speed in pixels per millisecond along the keys.</summary>
	public void Play(Vector2 start, float speed, float duration) {
		_riding = true;
		_speed = speed;
		_duration = duration;
		_elapsed = 0;
		IsOutOfRange = false;
		_distance = Project(start);
		Position = PointAt(_distance, false);
		Movement = Vector2.Zero;
	}

	/// <inheritdoc/>
	public override void Update(GameTime gt) {
		if (!_riding || Keys.Count < 2) {
			base.Update(gt);
			return;
		}
		Vector2 old = Position;
		float dt = (float)gt.ElapsedGameTime.TotalMilliseconds;
		_speed += Gravity * SegmentDirection(_distance).Y * dt;
		_distance += _speed * dt;
		_elapsed += dt;
		IsOutOfRange = _distance < 0 || _distance > Length(false) || _elapsed > _duration;
		Position = PointAt(_distance, false);
		Movement = Position - old;
	}

	Vector2 SegmentDirection(float s) {
		for (int i = 0; i + 1 < Keys.Count; i++) {
			float l = Vector2.Distance(Keys[i], Keys[i + 1]);
			if (s <= l || i + 2 == Keys.Count) return Direction(i);
			s -= l;
		}
		return Vector2.Zero;
	}

	// Distance along the keys of the point nearest p.
	float Project(Vector2 p) {
		float best = float.MaxValue, at = 0, walked = 0;
		for (int i = 0; i + 1 < Keys.Count; i++) {
			Vector2 a = Keys[i], b = Keys[i + 1];
			float l = Vector2.Distance(a, b);
			float u = l > 0 ? MathHelper.Clamp(Vector2.Dot(p - a, b - a) / (l * l), 0, 1) : 0;
			float d = Vector2.DistanceSquared(p, a + (b - a) * u);
			if (d < best) {
				best = d;
				at = walked + u * l;
			}
			walked += l;
		}
		return at;
	}
}
}
