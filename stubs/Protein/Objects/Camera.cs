// Stands in for the Protein engine's Camera: the world object whose view the worlds are drawn and activated through.
// Whoever leads it (the player) sets its position; the camera adds the blended Offset, keeps its view out of the
// camera-restriction blocks and carries its child objects along.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Protein {

/// <summary>The view onto a <see cref="GameWorld"/>: the screen's centre looks at the position plus the offset.</summary>
public class Camera : GameObject {
	Vector2 _center;

	/// <summary>Creates a camera at the origin with zoom 1.</summary>
	public Camera() {
		Zoom = 1f;
		Childs = new List<GameObject>();
		Priority = GameObjectPriority.PostPainter;
	}

	/// <summary>Zoom factor (blended by the world's "CameraZoom" value).</summary>
	public float Zoom { get; internal set; }

	/// <summary>Offset of the view from the position (blended by the world's "CameraOffset" value).</summary>
	public Vector2 Offset { get; internal set; }

	/// <summary>Objects kept at the centre of the view.</summary>
	public List<GameObject> Childs { get; private set; }

	static Vector2 ScreenSize {
		get { return new Vector2(Painter.ScreenWidth > 0 ? Painter.ScreenWidth : 1280, Painter.ScreenHeight > 0 ? Painter.ScreenHeight : 720); }
	}

	/// <summary>World-to-screen transform.</summary>
	public Matrix ViewMatrix {
		get {
			Vector2 s = ScreenSize;
			return Matrix.CreateTranslation(-_center.X, -_center.Y, 0) * Matrix.CreateScale(Zoom, Zoom, 1)
				* Matrix.CreateTranslation(s.X * 0.5f, s.Y * 0.5f, 0);
		}
	}

	/// <summary>The world rectangle on screen.</summary>
	public RectangleF ViewRectangle { get { return View(_center); } }

	/// <summary>Moves the camera at once.</summary>
	public void SetPosition(Vector2 p) {
		Position = p;
		Place();
	}

	/// <inheritdoc/>
	public override void Reset() {
		base.Reset();
		Place();
	}

	/// <inheritdoc/>
	public override void Update(GameTime gameTime) {
		base.Update(gameTime);
		Place();
	}

	RectangleF View(Vector2 center) {
		Vector2 s = ScreenSize / Zoom;
		return new RectangleF(center.X - s.X * 0.5f, center.Y - s.Y * 0.5f, s.X, s.Y);
	}

	// Centres the view on position and offset, pushes it out of restriction blocks and moves the children.
	void Place() {
		_center = Position + Offset;
		if (World != null) {
			foreach (var o in World.Map.Collision.Items) {
				if (!o.Enabled || o.Type != CollisionType.CameraRestriction) continue;
				RectangleF v = View(_center), b = o.Bounds;
				if (!CollisionHandler.Overlap(v, b)) continue;
				float left = v.X + v.Width - b.X, right = b.X + b.Width - v.X;
				float up = v.Y + v.Height - b.Y, down = b.Y + b.Height - v.Y;
				float dx = left < right ? -left : right, dy = up < down ? -up : down;
				if (Math.Abs(dx) < Math.Abs(dy)) _center.X += dx;
				else _center.Y += dy;
			}
		}
		foreach (var c in Childs) c.Position = _center;
	}
}
}
