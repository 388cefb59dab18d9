// Stand-in for the Protein engine's Math2: random numbers and small geometry helpers.
using System;
using Microsoft.Xna.Framework;

namespace Protein {
/// <summary>Math helpers the game uses.</summary>
public static partial class Math2 {
	/// <summary>Shared random generator (thread-safe).</summary>
	public static Random Random => Random.Shared;

	/// <summary>Modulo whose result has the sign of <paramref name="b"/> (wraps negative values into [0, b)).</summary>
	public static float Mod(float a, float b) {
		float r = a % b;
		return r < 0 != b < 0 && r != 0 ? r + b : r;
	}

	public static float RandomBetween(float a, float b) => a + (float)Random.NextDouble() * (b - a);

	/// <summary>Squared distance of <paramref name="p"/> to the segment a-b.</summary>
	public static float PointLineDistanceSquared(Vector2 a, Vector2 b, Vector2 p) {
		Vector2 ab = b - a;
		float len = ab.LengthSquared();
		float t = len > 0 ? MathHelper.Clamp(Vector2.Dot(p - a, ab) / len, 0, 1) : 0;
		return Vector2.DistanceSquared(p, a + ab * t);
	}

	/// <summary>Intersection of the segments a0-a1 and b0-b1; false when they don't cross (or are parallel).</summary>
	public static bool LineLineIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, ref Vector2 hit) {
		Vector2 r = a1 - a0, s = b1 - b0;
		float d = r.X * s.Y - r.Y * s.X;
		if (d == 0) return false;
		Vector2 q = b0 - a0;
		float t = (q.X * s.Y - q.Y * s.X) / d;
		float u = (q.X * r.Y - q.Y * r.X) / d;
		if (t < 0 || t > 1 || u < 0 || u > 1) return false;
		hit = a0 + r * t;
		return true;
	}
}
}
