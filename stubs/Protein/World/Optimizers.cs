// Stands in for the Protein engine's world optimizers: run once by GameWorld.Initialize over the world's objects (before
// they are initialized), they replace heavy objects by lighter ones or drop what can never show or act.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Protein.Graphics;

namespace Protein {

/// <summary>Optimizes a world's objects before initialization.</summary>
public interface IGameWorldOptimizer {
	/// <summary>Changes <paramref name="objects"/> in place; the default does nothing.</summary>
	void Optimize(GameWorld world, List<GameObject> objects) { }
}

/// <summary>Replaces every object of exactly type <typeparamref name="T"/> by the objects <see cref="Replace"/> makes.</summary>
public class GameWorldObjectReplacer<T> : IGameWorldOptimizer where T : GameObject {
	/// <summary>The map of the world being optimized (for collision objects made by replacements).</summary>
	protected WorldMap Data { get; private set; }

	/// <summary>The world being optimized.</summary>
	protected GameWorld World { get; private set; }

	/// <inheritdoc/>
	public void Optimize(GameWorld world, List<GameObject> objects) {
		World = world;
		Data = world.Map;
		var result = new List<GameObject>(objects.Count);
		foreach (var o in objects) {
			if (IsMatch(o)) Replace(result, (T)o);
			else result.Add(o);
		}
		objects.Clear();
		objects.AddRange(result);
	}

	/// <summary>Adds the replacements of <paramref name="item"/> to <paramref name="items"/>; by default it is kept.</summary>
	protected virtual void Replace(List<GameObject> items, T item) { items.Add(item); }

	/// <summary>Whether the object is replaced: exactly of type <typeparamref name="T"/>.</summary>
	protected virtual bool IsMatch(GameObject a) { return a.GetType() == typeof(T); }
}

/// <summary>Replaces objects of type <typeparamref name="T"/> that no trigger can reach (no UID) and whose animation has one frame.</summary>
public class GameWorldNonAnimatedObjectReplacer<T> : GameWorldObjectReplacer<T> where T : GameObject {
	/// <inheritdoc/>
	protected override bool IsMatch(GameObject a) {
		if (!base.IsMatch(a) || !HashString.IsNullOrEmpty(a.UID)) return false;
		var d = a as DrawableGameObject;
		if (d == null || HashString.IsNullOrEmpty(d.FrameName)) return true;
		SpriteAnimation anim = World.SpriteSheet[d.FrameName];
		return anim == null || anim.Frames == null || anim.Frames.Count <= 1;
	}

	/// <summary>The rectangle of the item's first frame (its hit box), relative to its position.</summary>
	protected RectangleF GetHitBox(T item) {
		var d = item as DrawableGameObject;
		SpriteAnimation anim = d == null || HashString.IsNullOrEmpty(d.FrameName) ? null : World.SpriteSheet[d.FrameName];
		if (anim == null || anim.Frames == null || anim.Frames.Count == 0) {
			var inv = item as InvisibleGameObject;
			return inv != null ? inv.HitBox : new RectangleF(0, 0, 0, 0);
		}
		SpriteFrame f = anim.Frames[0];
		return Sprite.GetBounds(f, new RectangleF(0, 0, f.TexFrame.Width, f.TexFrame.Height), Vector2.Zero, d.Scale, d.Rotation, d.Flipping);
	}
}

/// <summary>Drops plain drawable objects that can never be seen (fully transparent, no UID to bring them back).</summary>
public class GameWorldDrawableObjectsOptimizer : IGameWorldOptimizer {
	/// <inheritdoc/>
	public void Optimize(GameWorld world, List<GameObject> objects) {
		objects.RemoveAll(o => o.GetType() == typeof(DrawableGameObject) && HashString.IsNullOrEmpty(o.UID)
			&& ((DrawableGameObject)o).Tint.W <= 0);
	}
}

/// <summary>Drops plain unnamed point lights that give no light (black or without radius).</summary>
public class MobilePointLightGameObjectReplacer : IGameWorldOptimizer {
	/// <inheritdoc/>
	public void Optimize(GameWorld world, List<GameObject> objects) {
		objects.RemoveAll(o => o.GetType() == typeof(PointLightGameObject) && HashString.IsNullOrEmpty(o.UID)
			&& (((PointLightGameObject)o).Color == Vector3.Zero || ((PointLightGameObject)o).Radius <= 0));
	}
}

/// <summary>Drops trigger zones that can never send anything.</summary>
public class TriggerObjectGameObjectReplacer : IGameWorldOptimizer {
	/// <inheritdoc/>
	public void Optimize(GameWorld world, List<GameObject> objects) {
		objects.RemoveAll(o => {
			var t = o as TriggerObject;
			return t != null && (t.Targets.Count == 0 || t.Tickets == 0
				|| (t.EnterAction == TriggerAction.None && t.LeaveAction == TriggerAction.None));
		});
	}
}
}
