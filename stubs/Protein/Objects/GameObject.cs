// Stands in for the Protein engine's GameObject: the base of every object a GameWorld holds, with its data members (read
// from the world's content), its place in the world (layer, depth, priority, activation bounds) and the virtuals the
// game's objects override. The world calls Initialize once, then Snapshot/Reset, Activate/Deactivate as the object
// enters or leaves the camera's activation area, and Update/Draw while it is active.
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Protein {

/// <summary>Update and draw order of objects: lower values first.</summary>
public enum GameObjectPriority {
	/// <summary>Background effects.</summary>
	Background = 0,
	/// <summary>Early, first group.</summary>
	One = 1,
	/// <summary>Early, second group.</summary>
	Two = 2,
	/// <summary>Early, third group.</summary>
	Three = 3,
	/// <summary>Before ordinary objects.</summary>
	High = 10,
	/// <summary>Ordinary objects.</summary>
	Normal = 20,
	/// <summary>The player and what carries it.</summary>
	Player = 30,
	/// <summary>Foreground objects.</summary>
	Foreground = 40,
	/// <summary>After the scene.</summary>
	Low = 50,
	/// <summary>User interface groups.</summary>
	GUI = 60,
	/// <summary>Objects that animate what others did this frame.</summary>
	Animator = 70,
	/// <summary>Last: overlays such as the HUD, and the camera.</summary>
	PostPainter = 80,
}

/// <summary>How an object's activation rectangle is found.</summary>
public enum ActivationRectangleMode {
	/// <summary><see cref="GameObject.ActivationBounds"/> relative to the position.</summary>
	RelativeToPosition,
	/// <summary>The hit box of an invisible object, relative to the position.</summary>
	HitBox,
	/// <summary>A stored rectangle relative to the position, as RelativeToPosition.</summary>
	StoreRectangle,
}

/// <summary>The base of every object of a <see cref="GameWorld"/>.</summary>
public class GameObject {
	/// <summary>Creates an object on the stage layer.</summary>
	public GameObject() {
		LayerId = MapLayerId.StageLayer;
		LayerDepth = 0.5f;
		Priority = GameObjectPriority.Normal;
	}

	/// <summary>The game running the world.</summary>
	[ContentSerializerIgnore]
	public Microsoft.Xna.Framework.Game Game { get; internal set; }

	/// <summary>The game's graphics device.</summary>
	public GraphicsDevice GraphicsDevice { get { return Game == null ? null : Game.GraphicsDevice; } }

	/// <summary>The world holding the object.</summary>
	[ContentSerializerIgnore]
	public GameWorld World { get; internal set; }

	/// <summary>Unique id within the world (may be empty).</summary>
	[ContentSerializer(Optional = true)]
	public HashString UID { get; set; }

	/// <summary>World position.</summary>
	[ContentSerializer(Optional = true)]
	public Vector2 Position { get; set; }

	/// <summary>The position as drawn (layers are not transformed here).</summary>
	public Vector2 TransformedPosition { get { return Position; } }

	/// <summary>Paint depth from the layer and the depth within it (0 = front, 1 = back).</summary>
	public float Depth { get { return GetDepth(LayerId, LayerDepth); } }

	/// <summary>Depth within the layer, 0 (front) to 1 (back).</summary>
	[ContentSerializer(Optional = true)]
	public float LayerDepth { get; set; }

	/// <summary>The layer the object belongs to.</summary>
	[ContentSerializer(Optional = true)]
	public MapLayerId LayerId { get; set; }

	/// <summary>Update and draw order.</summary>
	[ContentSerializerIgnore]
	public GameObjectPriority Priority { get; set; }

	/// <summary>Whether the object is in the camera's activation area and being updated.</summary>
	public bool Active { get; internal set; }

	/// <summary>A terminated object leaves the world's update and draw (pools and checkpoints may revive it).</summary>
	[ContentSerializerIgnore]
	public bool Terminated { get; set; }

	/// <summary>World rectangle the object covers.</summary>
	[ContentSerializerIgnore]
	public RectangleF EditorBounds { get; set; }

	/// <summary>Activation rectangle relative to the position; empty means the object's own bounds.</summary>
	[ContentSerializer(Optional = true)]
	public RectangleF ActivationBounds { get; set; }

	/// <summary>How the activation rectangle is found.</summary>
	[ContentSerializer(Optional = true)]
	public ActivationRectangleMode ActivationBoundsMode { get; set; }

	/// <summary>Margin added around bounds that serve as activation rectangle.</summary>
	public static Vector2 DefaultActivationRectangleExtends { get { return new Vector2(64, 64); } }

	/// <summary>Colour of editor outlines.</summary>
	public static Color DefaultBoundsOutlineColor { get { return Color.Yellow; } }

	/// <summary>Paint depth of a layer and a depth within it: layers further back get larger depths.</summary>
	public static float GetDepth(MapLayerId layer, float depth) {
		int count = Enum.GetValues(typeof(MapLayerId)).Length;
		int fromFront = count - 1 - (int)layer;
		return (fromFront + MathHelper.Clamp(depth, 0f, 0.999f)) / count;
	}

	/// <summary>Called once when the world is initialized.</summary>
	public virtual void Initialize() { }

	/// <summary>Called when the object enters the activation area.</summary>
	public virtual void Activate() { }

	/// <summary>Called when the object leaves the activation area or is terminated.</summary>
	public virtual void Deactivate() { }

	/// <summary>Returns the object to its snapshot state (world start, checkpoint restore, pools).</summary>
	public virtual void Reset() { }

	/// <summary>Stores the state that <see cref="Reset"/> returns to.</summary>
	public virtual void Snapshot() { }

	/// <summary>Updates the active object.</summary>
	public virtual void Update(GameTime gameTime) { }

	/// <summary>Draws the active object.</summary>
	public virtual void Draw() { }

	/// <summary>Copies the data members into <paramref name="dest"/>.</summary>
	public virtual void Copy(GameObject dest) {
		dest.UID = UID;
		dest.Position = Position;
		dest.LayerId = LayerId;
		dest.LayerDepth = LayerDepth;
		dest.Priority = Priority;
		dest.EditorBounds = EditorBounds;
		dest.ActivationBounds = ActivationBounds;
		dest.ActivationBoundsMode = ActivationBoundsMode;
	}

	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual void Editor_Draw() { }
	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual void Editor_Update(GameTime gameTime) { }
	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual void Editor_Drag(Vector2 position) { Position = position; }
	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual float Editor_GetPickQuality(Vector2 position) { return 0; }
	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual void Editor_ResizeBounds(RectangleF bounds) { }
	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual bool Editor_IsResizable() { return false; }

	/// <summary>Whether a trail may be attached to the object.</summary>
	protected virtual bool ValidateTrail(Trail trail) { return true; }

	/// <summary>The world rectangle that must meet the camera's activation area for the object to be active.</summary>
	internal virtual RectangleF GetActivationRectangle() {
		RectangleF r = ActivationBounds;
		if (r.Width > 0 && r.Height > 0)
			return new RectangleF(r.X + Position.X, r.Y + Position.Y, r.Width, r.Height);
		Vector2 e = DefaultActivationRectangleExtends;
		r = EditorBounds;
		if (!(r.Width > 0 && r.Height > 0)) r = new RectangleF(Position.X, Position.Y, 0, 0);
		return new RectangleF(r.X - e.X, r.Y - e.Y, r.Width + 2 * e.X, r.Height + 2 * e.Y);
	}
}
}
