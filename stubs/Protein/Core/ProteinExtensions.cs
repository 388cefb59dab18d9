// SKELETON (generated): replace with the real stand-in
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Protein.Graphics;
using System.Drawing.Design;

namespace Microsoft.Xna.Framework {
public static partial class ProteinExtensions {
	public static float ElapsedGameSeconds(this GameTime t) { throw new NotImplementedException(); }
	public static float ElapsedGameMilliseconds(this GameTime t) { throw new NotImplementedException(); }
	public static string ToPrettyString(this int ms) { throw new NotImplementedException(); }
	public static bool IsZero(this float f) { throw new NotImplementedException(); }
	public static int Sign(this float f) { throw new NotImplementedException(); }
	public static float Round(this float f, int digits) { throw new NotImplementedException(); }
	public static Vector4 Round(this Vector4 v, int digits) { throw new NotImplementedException(); }
	public static Color ToColor(this Vector4 v) { throw new NotImplementedException(); }
	public static Vector2 RotateZ(this Vector2 v, float radians) { throw new NotImplementedException(); }
	public static int Truncate(this float f) { throw new NotImplementedException(); }
	public static void Split(this float f, out int index, out float local) { throw new NotImplementedException(); }
	public static float Dot(this Vector2 a, Vector2 b) { throw new NotImplementedException(); }
	public static Vector3 ToVector3(this Vector4 v) { throw new NotImplementedException(); }
	public static void SetProcessorAffinity(this Thread t, params int[] cores) { throw new NotImplementedException(); }
}
}
