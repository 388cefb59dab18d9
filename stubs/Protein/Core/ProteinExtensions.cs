// Stand-in for the Protein engine's extension methods on XNA and .NET types (class name of the stand-in's own).
// It lives in Microsoft.Xna.Framework because files that import only that namespace call ElapsedGameSeconds and IsZero.
using System;
using System.Threading;
using Protein;

namespace Microsoft.Xna.Framework {
/// <summary>Engine extension methods.</summary>
public static partial class ProteinExtensions {
	public static float ElapsedGameSeconds(this GameTime t) => (float)t.ElapsedGameTime.TotalSeconds;
	public static float ElapsedGameMilliseconds(this GameTime t) => (float)t.ElapsedGameTime.TotalMilliseconds;
	public static string ToPrettyString(this int ms) => GameTimeHelper.ToPrettyString(ms);
	public static bool IsZero(this float f) => Math.Abs(f) < 1e-6f;
	public static int Sign(this float f) => f > 0 ? 1 : f < 0 ? -1 : 0;
	public static float Round(this float f, int digits) => MathF.Round(f, digits);
	public static Vector4 Round(this Vector4 v, int digits) => new Vector4(v.X.Round(digits), v.Y.Round(digits), v.Z.Round(digits), v.W.Round(digits));
	public static Color ToColor(this Vector4 v) => new Color(v);
	public static Vector3 ToVector3(this Vector4 v) => new Vector3(v.X, v.Y, v.Z);
	public static int Truncate(this float f) => (int)f;
	public static float Dot(this Vector2 a, Vector2 b) => Vector2.Dot(a, b);

	public static Vector2 RotateZ(this Vector2 v, float radians) {
		float c = MathF.Cos(radians), s = MathF.Sin(radians);
		return new Vector2(v.X * c - v.Y * s, v.X * s + v.Y * c);
	}

	/// <summary>Splits <paramref name="f"/> into its whole part and the fraction in [0, 1).</summary>
	public static void Split(this float f, out int index, out float local) {
		index = (int)MathF.Floor(f);
		local = f - index;
	}

	/// <summary>
	/// The Xbox 360 put threads on hardware threads; a PC has no such call and leaves placement to the OS,
	/// so this shim does nothing.
	/// </summary>
	public static void SetProcessorAffinity(this Thread t, params int[] cores) { }
}
}
