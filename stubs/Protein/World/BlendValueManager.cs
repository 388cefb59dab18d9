// Stands in for the Protein engine's blend values: named values (camera offset and zoom, ambient light, fog, depth of
// field) that move from one value to another over a period and that the world applies to its camera and the Painter.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Protein {

/// <summary>Named values blended over time.</summary>
public class BlendValueManager {
	sealed class Blend {
		public object From, To;
		public float Period, Elapsed;
	}

	readonly Dictionary<string, Blend> _blends = new Dictionary<string, Blend>();

	/// <summary>Starts blending <paramref name="name"/> from one value to another in <paramref name="period"/> milliseconds.</summary>
	public void Start<T>(string name, T from, T to, float period) {
		_blends[name] = new Blend { From = from, To = to, Period = period };
	}

	/// <summary>Advances every blend.</summary>
	public void Update(GameTime gameTime) {
		float ms = (float)gameTime.ElapsedGameTime.TotalMilliseconds;
		foreach (var b in _blends.Values) b.Elapsed = Math.Min(b.Elapsed + ms, Math.Max(b.Period, 0));
	}

	/// <summary>The current value of a blend, if one was started.</summary>
	public bool TryGet<T>(string name, out T value) {
		value = default(T);
		Blend b;
		if (!_blends.TryGetValue(name, out b)) return false;
		float t = b.Period <= 0 ? 1 : b.Elapsed / b.Period;
		object v = Lerp(b.From, b.To, t);
		if (!(v is T)) return false;
		value = (T)v;
		return true;
	}

	/// <summary>Forgets every blend.</summary>
	public void Clear() { _blends.Clear(); }

	static object Lerp(object from, object to, float t) {
		if (from is float) return MathHelper.Lerp((float)from, (float)to, t);
		if (from is Vector2) return Vector2.Lerp((Vector2)from, (Vector2)to, t);
		if (from is Vector3) return Vector3.Lerp((Vector3)from, (Vector3)to, t);
		if (from is Vector4) return Vector4.Lerp((Vector4)from, (Vector4)to, t);
		return t >= 1 ? to : from;
	}
}
}
