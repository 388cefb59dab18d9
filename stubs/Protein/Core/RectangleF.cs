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
public partial struct RectangleF {
	public RectangleF(float x, float y, float w, float h) { }
	public RectangleF(Rectangle r) { }
	public float X { get; set; }
	public float Y { get; set; }
	public float Width { get; set; }
	public float Height { get; set; }
	public float Left { get; set; }
	public float Right { get; set; }
	public float Top { get; set; }
	public float Bottom { get; set; }
	public Vector2 TopLeft { get; set; }
	public Vector2 TopRight { get; set; }
	public Vector2 BottomLeft { get; set; }
	public Vector2 BottomRight { get; set; }
	public Vector2 Center { get; set; }
	public Vector2 Size { get; set; }
	public Vector2 TopCenter { get; set; }
	public Vector2 BottomCenter { get; set; }
	public Vector2 LeftCenter { get; set; }
	public Vector2 RightCenter { get; set; }
	public static RectangleF Empty { get; set; }
	public static RectangleF Infinity { get; set; }
	public void Inflate(float v) { throw new NotImplementedException(); }
	public void Inflate(float x, float y) { throw new NotImplementedException(); }
	public void Inflate(Vector2 v) { throw new NotImplementedException(); }
	public void Offset(Vector2 v) { throw new NotImplementedException(); }
	public void Offset(float x, float y) { throw new NotImplementedException(); }
	public void Scale(Vector2 v) { throw new NotImplementedException(); }
	public void Scale(float f) { throw new NotImplementedException(); }
	public void Encapsulate(RectangleF r) { throw new NotImplementedException(); }
	public bool ContainsPt(Vector2 p) { throw new NotImplementedException(); }
	public bool Intersects(RectangleF r) { throw new NotImplementedException(); }
	public static bool Intersection(ref RectangleF result, RectangleF a, RectangleF b) { throw new NotImplementedException(); }
	public Rectangle ToRectangle() { throw new NotImplementedException(); }
	public static implicit operator RectangleF(Rectangle r) { throw new NotImplementedException(); }
	public static RectangleF operator +(RectangleF r, Vector2 v) { throw new NotImplementedException(); }
	public static RectangleF operator -(RectangleF r, Vector2 v) { throw new NotImplementedException(); }
	public static bool operator ==(RectangleF a, RectangleF b) { throw new NotImplementedException(); }
	public static bool operator !=(RectangleF a, RectangleF b) { throw new NotImplementedException(); }
}
}
