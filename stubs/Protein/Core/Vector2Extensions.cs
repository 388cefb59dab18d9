// Stand-in for the Protein engine's Vector2Extensions.
using Microsoft.Xna.Framework;

namespace Protein {
/// <summary>Vector helpers.</summary>
public static partial class Vector2Extensions {
	/// <summary>Unit normal of the segment a-b, on its left in screen space: (0,-1) (up) for a segment going right.</summary>
	public static Vector2 Normal(Vector2 a, Vector2 b) {
		Vector2 d = b - a;
		Vector2 n = new Vector2(d.Y, -d.X);
		return n == Vector2.Zero ? n : Vector2.Normalize(n);
	}
}
}
