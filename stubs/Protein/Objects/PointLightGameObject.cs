// Stands in for the Protein engine's PointLightGameObject: a light that powers on and off; drawn as an additive square
// of its colour, a quarter strong (there is no lighting in the stand-in).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Protein {

/// <summary>Whether a light shines.</summary>
public enum LightBehavior {
	/// <summary>The light fades in and shines.</summary>
	PowerOn,
	/// <summary>The light fades out.</summary>
	PowerOff,
}

/// <summary>A point light of the world.</summary>
public class PointLightGameObject : GameObject {
	float _intensity;

	/// <summary>Creates a white light of radius 64.</summary>
	public PointLightGameObject() {
		Color = Vector3.One;
		Radius = 64;
	}

	/// <summary>Editor only.</summary>
	public static bool AnimateInEditor { get; set; }

	/// <summary>Draws the light's outline.</summary>
	public static bool Debug { get; set; }

	/// <summary>Colour of the light.</summary>
	[ContentSerializer(Optional = true)]
	public Vector3 Color { get; set; }

	/// <summary>Radius of the light.</summary>
	[ContentSerializer(Optional = true)]
	public float Radius { get; set; }

	/// <summary>Whether the light is powered.</summary>
	[ContentSerializerIgnore]
	public LightBehavior Behavior { get; set; }

	/// <inheritdoc/>
	public override void Reset() {
		base.Reset();
		_intensity = Behavior == LightBehavior.PowerOn ? 1 : 0;
		EditorBounds = Area;
	}

	/// <inheritdoc/>
	public override void Update(GameTime gameTime) {
		base.Update(gameTime);
		float target = Behavior == LightBehavior.PowerOn ? 1 : 0;
		float step = gameTime.ElapsedGameSeconds() * 4;
		_intensity = _intensity < target ? MathHelper.Min(target, _intensity + step) : MathHelper.Max(target, _intensity - step);
		EditorBounds = Area;
	}

	/// <inheritdoc/>
	public override void Draw() {
		base.Draw();
		PaintPass pass = World.Map[LayerId].Pass;
		if (_intensity > 0)
			Painter.DrawRectangle(PaintJobTransformMode.World, Area, Depth, new Color(Color * (_intensity * 0.25f)), PaintBlendMode.Additive, pass);
		if (Debug)
			Painter.DrawRectangleOutline(PaintJobTransformMode.World, Area, Depth, DefaultBoundsOutlineColor, pass);
	}

	/// <inheritdoc/>
	public override void Copy(GameObject dest) {
		base.Copy(dest);
		var d = dest as PointLightGameObject;
		if (d == null) return;
		d.Color = Color;
		d.Radius = Radius;
		d.Behavior = Behavior;
	}

	RectangleF Area { get { return new RectangleF(Position.X - Radius, Position.Y - Radius, 2 * Radius, 2 * Radius); } }
}
}
