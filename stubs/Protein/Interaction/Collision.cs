// Stands in for the Protein engine's collision system: axis-aligned solid rectangles with blocking edges, and the
// queries that move a rectangle against them (stand on top, stop at walls, fall off edges).
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Protein {

/// <summary>Edges of a collision rectangle that block movement into it.</summary>
[Flags]
public enum CollisionEdge {
	/// <summary>Blocks nothing.</summary>
	None = 0,
	/// <summary>Blocks movement to the right (the left side is hit).</summary>
	Left = 1,
	/// <summary>Blocks movement downwards: objects stand on it.</summary>
	Top = 2,
	/// <summary>Blocks movement to the left.</summary>
	Right = 4,
	/// <summary>Blocks movement upwards.</summary>
	Bottom = 8,
	/// <summary>A solid block.</summary>
	AllSides = Left | Top | Right | Bottom,
}

/// <summary>What a collision object is, and what a query looks for.</summary>
public enum CollisionType {
	/// <summary>Solid ground and walls (the default).</summary>
	Normal,
	/// <summary>Queried as solid ground.</summary>
	Solid,
	/// <summary>Queried as terrain.</summary>
	Terrain,
	/// <summary>Queried as walls.</summary>
	Wall,
	/// <summary>Limits only the camera.</summary>
	CameraRestriction,
}

/// <summary>A solid rectangle in a world's collision map.</summary>
public class CollisionObject {
	/// <summary>Creates the object and registers it in the map.</summary>
	public CollisionObject(CollisionMap map) {
		Enabled = true;
		Edge = CollisionEdge.AllSides;
		map.Items.Add(this);
	}

	/// <summary>Disabled objects are ignored.</summary>
	public bool Enabled { get; set; }

	/// <summary>World-space rectangle.</summary>
	public RectangleF Bounds { get; set; }

	/// <summary>Edges that block.</summary>
	public CollisionEdge Edge { get; set; }

	/// <summary>Kind of object.</summary>
	public CollisionType Type { get; set; }

	/// <summary>Whether a player may jump off it as a wall.</summary>
	public bool SupportWalljump { get; set; }

	/// <summary>Whether a player may slide down it as a wall.</summary>
	public bool SupportWallslide { get; set; }
}

/// <summary>All collision objects of a world.</summary>
public class CollisionMap {
	internal readonly List<CollisionObject> Items = new List<CollisionObject>();
}

/// <summary>Result of a collision or interaction query: the objects met, the blocked sides and the allowed movement.</summary>
public class CollisionQueryResult<T> {
	readonly List<T> _items = new List<T>();

	/// <summary>Blocked while moving left.</summary>
	public bool Left { get; internal set; }
	/// <summary>Blocked while moving right.</summary>
	public bool Right { get; internal set; }
	/// <summary>Blocked while moving up.</summary>
	public bool Top { get; internal set; }
	/// <summary>Standing on something (blocked while moving down).</summary>
	public bool Bottom { get; internal set; }
	/// <summary>Nothing was met.</summary>
	public bool None { get { return _items.Count == 0; } }
	/// <summary>The movement that is allowed.</summary>
	public Vector2 Movement { get; internal set; }
	/// <summary>Number of objects met.</summary>
	public int Count { get { return _items.Count; } }
	/// <summary>An object met.</summary>
	public T this[int index] { get { return _items[index]; } }

	/// <summary>Forgets the last result.</summary>
	public void Clear() {
		_items.Clear();
		Left = Right = Top = Bottom = false;
		Movement = Vector2.Zero;
	}

	internal void Add(T item) {
		if (!_items.Contains(item)) _items.Add(item);
	}
}

/// <summary>Collision queries against a world's collision map.</summary>
public class CollisionHandler {
	const float Epsilon = 0.05f;
	readonly CollisionMap _map;

	internal CollisionHandler(CollisionMap map) { _map = map; }

	/// <summary>Whether two rectangles overlap with a positive area.</summary>
	internal static bool Overlap(RectangleF a, RectangleF b) {
		return a.X < b.X + b.Width && b.X < a.X + a.Width && a.Y < b.Y + b.Height && b.Y < a.Y + a.Height;
	}

	static bool Matches(CollisionObject o, CollisionType type) {
		return o.Enabled && (o.Type == CollisionType.CameraRestriction) == (type == CollisionType.CameraRestriction);
	}

	/// <summary>The first enabled object of the kind that overlaps <paramref name="r"/> by more than a rounding error (an
	/// object that landed on it or stopped at it is not inside it), or null.</summary>
	public CollisionObject Intersect(RectangleF r, CollisionType t) {
		const float e = 0.005f;
		var inner = new RectangleF(r.X + e, r.Y + e, r.Width - 2 * e, r.Height - 2 * e);
		foreach (var o in _map.Items)
			if (Matches(o, t) && Overlap(inner, o.Bounds)) return o;
		return null;
	}

	/// <summary>
	/// Moves <paramref name="r"/> by <paramref name="movement"/>, first horizontally then vertically, and stops it at the
	/// first blocking edge on each axis. Rectangles it already overlaps do not block (one-way platforms).
	/// </summary>
	public void Query(RectangleF r, CollisionType t, Vector2 movement, CollisionQueryResult<CollisionObject> result) {
		result.Clear();
		float x = r.X, y = r.Y, w = r.Width, h = r.Height;
		Vector2 m = movement;
		if (m.X != 0) {
			m.X = Sweep(result, t, x, w, y, h, m.X, true);
			if (result.Count > 0) { if (movement.X < 0) result.Left = true; else result.Right = true; }
			x += m.X;
		}
		if (m.Y != 0) {
			int before = result.Count;
			m.Y = Sweep(result, t, y, h, x, w, m.Y, false);
			if (result.Count > before) { if (movement.Y < 0) result.Top = true; else result.Bottom = true; }
		}
		result.Movement = m;
	}

	// Moves the span [p, p + size) by d along one axis; [q, q + qsize) is the span on the other axis. Returns the allowed
	// distance and adds the objects that stop it.
	float Sweep(CollisionQueryResult<CollisionObject> result, CollisionType t, float p, float size, float q, float qsize, float d, bool horizontal) {
		float allowed = d;
		var hits = new List<CollisionObject>();
		foreach (var o in _map.Items) {
			if (!Matches(o, t)) continue;
			RectangleF b = o.Bounds;
			float bp = horizontal ? b.X : b.Y, bsize = horizontal ? b.Width : b.Height;
			float bq = horizontal ? b.Y : b.X, bqsize = horizontal ? b.Height : b.Width;
			if (!(q < bq + bqsize - Epsilon && bq + Epsilon < q + qsize)) continue;
			CollisionEdge edge = horizontal ? (d > 0 ? CollisionEdge.Left : CollisionEdge.Right) : (d > 0 ? CollisionEdge.Top : CollisionEdge.Bottom);
			if ((o.Edge & edge) == 0) continue;
			float limit;
			if (d > 0) {
				if (p + size > bp + Epsilon || p + size + d <= bp) continue;
				limit = Math.Max(0, bp - (p + size));
				if (limit > allowed + Epsilon) continue;
				if (limit < allowed - Epsilon) hits.Clear();
				allowed = Math.Min(allowed, limit);
			} else {
				if (p < bp + bsize - Epsilon || p + d >= bp + bsize) continue;
				limit = Math.Min(0, bp + bsize - p);
				if (limit < allowed - Epsilon) continue;
				if (limit > allowed + Epsilon) hits.Clear();
				allowed = Math.Max(allowed, limit);
			}
			hits.Add(o);
		}
		foreach (var o in hits) result.Add(o);
		return allowed;
	}
}
}
