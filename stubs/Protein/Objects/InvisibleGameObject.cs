// Stands in for the Protein engine's InvisibleGameObject: an object that draws nothing and covers its hit box (triggers,
// blocks, GUI widgets and groups, music and sound zones).
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Protein {

/// <summary>A game object without a sprite, covering <see cref="HitBox"/> around its position.</summary>
public class InvisibleGameObject : GameObject {
	/// <summary>The content manager the world was initialized with.</summary>
	public ContentManager Content { get { return World == null ? null : World.Content; } }

	/// <summary>Rectangle relative to the position.</summary>
	[ContentSerializer(Optional = true)]
	public RectangleF HitBox { get; set; }

	/// <summary>Editor label.</summary>
	[ContentSerializerIgnore]
	public string EditorCaption { get; set; }

	/// <summary>Editor only; nothing calls it here.</summary>
	public virtual void Editor_Execute() { }

	/// <inheritdoc/>
	public override void Reset() {
		base.Reset();
		UpdateBounds();
	}

	/// <inheritdoc/>
	public override void Update(GameTime gameTime) {
		base.Update(gameTime);
		UpdateBounds();
	}

	/// <inheritdoc/>
	public override void Copy(GameObject dest) {
		base.Copy(dest);
		var d = dest as InvisibleGameObject;
		if (d == null) return;
		d.HitBox = HitBox;
		d.EditorCaption = EditorCaption;
	}

	void UpdateBounds() {
		RectangleF h = HitBox;
		EditorBounds = new RectangleF(h.X + Position.X, h.Y + Position.Y, h.Width, h.Height);
	}

	internal override RectangleF GetActivationRectangle() {
		RectangleF h = HitBox;
		if (ActivationBoundsMode == ActivationRectangleMode.HitBox && h.Width > 0 && h.Height > 0)
			return new RectangleF(h.X + Position.X, h.Y + Position.Y, h.Width, h.Height);
		return base.GetActivationRectangle();
	}
}
}
