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

namespace Protein {
public static partial class Math2 {
	public static Random Random { get; set; }
	public static float Mod(float a, float b) { throw new NotImplementedException(); }
	public static float RandomBetween(float a, float b) { throw new NotImplementedException(); }
	public static float PointLineDistanceSquared(Vector2 a, Vector2 b, Vector2 p) { throw new NotImplementedException(); }
	public static bool LineLineIntersection(Vector2 a0, Vector2 a1, Vector2 b0, Vector2 b1, ref Vector2 hit) { throw new NotImplementedException(); }
}
}
