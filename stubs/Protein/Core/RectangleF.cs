// Stand-in for the Protein engine's RectangleF: an axis-aligned float rectangle (x, y = top left).
using System;
using Microsoft.Xna.Framework;

namespace Protein {
/// <summary>Float rectangle; Y grows downwards as on screen.</summary>
public partial struct RectangleF : IEquatable<RectangleF> {
	public float X, Y, Width, Height;

	public RectangleF(float x, float y, float w, float h) { X = x; Y = y; Width = w; Height = h; }
	public RectangleF(Rectangle r) : this(r.X, r.Y, r.Width, r.Height) { }

	public float Left => X;
	public float Right => X + Width;
	public float Top => Y;
	public float Bottom => Y + Height;
	public Vector2 TopLeft => new Vector2(Left, Top);
	public Vector2 TopRight => new Vector2(Right, Top);
	public Vector2 BottomLeft => new Vector2(Left, Bottom);
	public Vector2 BottomRight => new Vector2(Right, Bottom);
	public Vector2 Center => new Vector2(X + Width * 0.5f, Y + Height * 0.5f);
	public Vector2 Size => new Vector2(Width, Height);
	public Vector2 TopCenter => new Vector2(Center.X, Top);
	public Vector2 BottomCenter => new Vector2(Center.X, Bottom);
	public Vector2 LeftCenter => new Vector2(Left, Center.Y);
	public Vector2 RightCenter => new Vector2(Right, Center.Y);

	public static RectangleF Empty => default;
	/// <summary>A rectangle that contains every point the game uses.</summary>
	public static RectangleF Infinity => new RectangleF(-1e30f, -1e30f, 2e30f, 2e30f);

	/// <summary>Grows each side by the amount (shrinks when negative).</summary>
	public void Inflate(float v) => Inflate(v, v);
	public void Inflate(Vector2 v) => Inflate(v.X, v.Y);
	public void Inflate(float x, float y) { X -= x; Y -= y; Width += 2 * x; Height += 2 * y; }

	public void Offset(Vector2 v) => Offset(v.X, v.Y);
	public void Offset(float x, float y) { X += x; Y += y; }

	/// <summary>Scales the size about the center.</summary>
	public void Scale(float f) => Scale(new Vector2(f));
	public void Scale(Vector2 v) {
		Vector2 c = Center;
		Width *= v.X;
		Height *= v.Y;
		X = c.X - Width * 0.5f;
		Y = c.Y - Height * 0.5f;
	}

	/// <summary>Grows to contain <paramref name="r"/>; a rectangle of negative size is replaced.</summary>
	public void Encapsulate(RectangleF r) {
		if (Width < 0 || Height < 0) { this = r; return; }
		float l = Math.Min(Left, r.Left), t = Math.Min(Top, r.Top);
		Width = Math.Max(Right, r.Right) - l;
		Height = Math.Max(Bottom, r.Bottom) - t;
		X = l;
		Y = t;
	}

	public bool ContainsPt(Vector2 p) => p.X >= Left && p.X < Right && p.Y >= Top && p.Y < Bottom;

	public bool Intersects(RectangleF r) => r.Left < Right && Left < r.Right && r.Top < Bottom && Top < r.Bottom;

	/// <summary>The overlap of a and b in <paramref name="result"/> (Empty when none); true when they overlap.</summary>
	public static bool Intersection(ref RectangleF result, RectangleF a, RectangleF b) {
		if (!a.Intersects(b)) { result = Empty; return false; }
		float l = Math.Max(a.Left, b.Left), t = Math.Max(a.Top, b.Top);
		result = new RectangleF(l, t, Math.Min(a.Right, b.Right) - l, Math.Min(a.Bottom, b.Bottom) - t);
		return true;
	}

	public Rectangle ToRectangle() => new Rectangle((int)MathF.Floor(X), (int)MathF.Floor(Y), (int)MathF.Ceiling(Width), (int)MathF.Ceiling(Height));

	public bool Equals(RectangleF o) => X == o.X && Y == o.Y && Width == o.Width && Height == o.Height;
	public override bool Equals(object obj) => obj is RectangleF r && Equals(r);
	public override int GetHashCode() => HashCode.Combine(X, Y, Width, Height);
	public override string ToString() => $"{{X:{X} Y:{Y} Width:{Width} Height:{Height}}}";

	public static implicit operator RectangleF(Rectangle r) => new RectangleF(r);
	public static RectangleF operator +(RectangleF r, Vector2 v) => new RectangleF(r.X + v.X, r.Y + v.Y, r.Width, r.Height);
	public static RectangleF operator -(RectangleF r, Vector2 v) => new RectangleF(r.X - v.X, r.Y - v.Y, r.Width, r.Height);
	public static bool operator ==(RectangleF a, RectangleF b) => a.Equals(b);
	public static bool operator !=(RectangleF a, RectangleF b) => !a.Equals(b);
}
}
