// Stands in for the Protein engine's world map: the layers of a GameWorld with the objects on them, searched by bounds
// and match validators, and the world's interaction and collision maps.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Protein {

/// <summary>The layers of a world, from back to front.</summary>
public enum MapLayerId {
	/// <summary>Far background.</summary>
	BackgroundFar,
	/// <summary>Background of the level.</summary>
	BackgroundLevel,
	/// <summary>Hazards behind the stage.</summary>
	Guts,
	/// <summary>The stage: the player, solid objects and the GUI act here (the map's Action layer).</summary>
	StageLayer,
	/// <summary>In front of the stage.</summary>
	ForegroundLevel,
}

/// <summary>An object's entry on a layer.</summary>
public class MapLayerEntry<T> {
	internal MapLayerEntry(T owner) { Owner = owner; }

	/// <summary>The object.</summary>
	public T Owner { get; private set; }
}

/// <summary>Decides which layer entries a search returns.</summary>
public abstract class IMatchValidator<T> {
	/// <summary>Called before a search.</summary>
	public abstract void Begin();

	/// <summary>Whether the item is returned.</summary>
	public abstract bool IsMatch(T item);
}

/// <summary>Matches objects by UID and remembers the last match.</summary>
public class GameObjectUIDMatchValidator : IMatchValidator<MapLayerEntry<GameObject>> {
	/// <summary>The UID searched for.</summary>
	public HashString UID { get; set; }

	/// <summary>The last object matched since <see cref="Begin"/>.</summary>
	public GameObject LastMatch { get; private set; }

	/// <inheritdoc/>
	public override void Begin() { LastMatch = null; }

	/// <inheritdoc/>
	public override bool IsMatch(MapLayerEntry<GameObject> item) {
		if (item.Owner.UID != UID) return false;
		LastMatch = item.Owner;
		return true;
	}
}

/// <summary>A layer of the world: its settings (content data) and its objects.</summary>
public class MapLayer {
	internal readonly List<MapLayerEntry<GameObject>> Entries = new List<MapLayerEntry<GameObject>>();

	/// <summary>Creates an enabled, untinted layer drawn in the World pass.</summary>
	public MapLayer() {
		Enabled = true;
		Tint = Vector4.One;
		Pass = PaintPass.World;
	}

	/// <summary>Which layer these settings are for.</summary>
	[ContentSerializer(Optional = true)]
	public MapLayerId Id { get; set; }

	/// <summary>A disabled layer is neither updated, drawn nor searched.</summary>
	[ContentSerializer(Optional = true)]
	public bool Enabled { get; set; }

	/// <summary>Colour objects may multiply into theirs.</summary>
	[ContentSerializer(Optional = true)]
	public Vector4 Tint { get; set; }

	/// <summary>The paint pass drawable objects of the layer draw in.</summary>
	[ContentSerializer(Optional = true)]
	public PaintPass Pass { get; set; }

	/// <summary>Transforms a screen-space rectangle of the camera into the layer (layers do not scroll apart here).</summary>
	public RectangleF GetTransformedBounds(RectangleF r) { return r; }

	/// <summary>Adds to <paramref name="dest"/> (if not null) the live objects within <paramref name="bounds"/> that the validator (if any) matches.</summary>
	public void GetItems(List<MapLayerEntry<GameObject>> dest, IMatchValidator<MapLayerEntry<GameObject>> validator, RectangleF bounds) {
		if (validator != null) validator.Begin();
		if (!Enabled) return;
		foreach (var e in Entries) {
			if (e.Owner.Terminated || !Within(e.Owner, bounds)) continue;
			if (validator != null && !validator.IsMatch(e)) continue;
			if (dest != null) dest.Add(e);
		}
	}

	// An object is within the bounds if its position is, or its bounds overlap them.
	static bool Within(GameObject o, RectangleF b) {
		if (float.IsInfinity(b.Width) || float.IsInfinity(b.Height) || float.IsNaN(b.Width)) return true;
		Vector2 p = o.Position;
		if (p.X >= b.X && p.X <= b.X + b.Width && p.Y >= b.Y && p.Y <= b.Y + b.Height) return true;
		RectangleF e = o.EditorBounds;
		return e.Width > 0 && e.Height > 0 && CollisionHandler.Overlap(e, b);
	}
}

/// <summary>Counts of the map.</summary>
public class MapStatistic {
	/// <summary>Objects active in the last update.</summary>
	public int ActiveTotal { get; internal set; }
}

/// <summary>The map of a world: one <see cref="MapLayer"/> per <see cref="MapLayerId"/>, the interaction and collision maps.</summary>
public class WorldMap {
	readonly MapLayer[] _layers;

	internal WorldMap() {
		var ids = (MapLayerId[])Enum.GetValues(typeof(MapLayerId));
		_layers = new MapLayer[ids.Length];
		foreach (var id in ids) _layers[(int)id] = new MapLayer { Id = id };
		Interaction = new InteractionMap();
		Collision = new CollisionMap();
		Statistic = new MapStatistic();
	}

	/// <summary>Interaction objects of the world.</summary>
	public InteractionMap Interaction { get; private set; }

	/// <summary>Collision objects of the world.</summary>
	public CollisionMap Collision { get; private set; }

	/// <summary>The stage layer, where the action and the GUI are.</summary>
	public MapLayer Action { get { return this[MapLayerId.StageLayer]; } }

	/// <summary>Counts.</summary>
	public MapStatistic Statistic { get; private set; }

	/// <summary>A layer.</summary>
	public MapLayer this[MapLayerId id] { get { return _layers[(int)id]; } }

	/// <summary>Adds every live object of every enabled layer.</summary>
	public void GetItems(List<MapLayerEntry<GameObject>> dest) {
		foreach (var l in _layers) l.GetItems(dest, null, RectangleF.Infinity);
	}

	// Takes the settings of the content's layers and puts every object on its layer.
	internal void Build(List<MapLayer> settings, List<GameObject> objects) {
		foreach (var s in settings) {
			MapLayer l = this[s.Id];
			l.Enabled = s.Enabled;
			l.Tint = s.Tint;
			l.Pass = s.Pass;
		}
		foreach (var l in _layers) l.Entries.Clear();
		foreach (var o in objects) this[o.LayerId].Entries.Add(new MapLayerEntry<GameObject>(o));
	}

	internal void Add(GameObject o) { this[o.LayerId].Entries.Add(new MapLayerEntry<GameObject>(o)); }

	internal void Remove(GameObject o) {
		foreach (var l in _layers) l.Entries.RemoveAll(e => e.Owner == o);
		Interaction.RemoveOwner(o);
	}

	internal void Clear() {
		foreach (var l in _layers) l.Entries.Clear();
		Interaction.Items.Clear();
		Collision.Items.Clear();
	}
}
}
