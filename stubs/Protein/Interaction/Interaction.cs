// Stands in for the Protein engine's interaction system: interaction objects with ability and property bits,
// the per-world map that holds them and the handler that finds the partners whose bounds meet.
using System;
using System.Collections.Generic;

namespace Protein {

/// <summary>Ability bits of the engine; each equals the id of the property it reaches (see the game's *InteractionProperty).</summary>
public static class InteractionAbility {
	/// <summary>Enemies reach the player's fight property (PlayerFightInteractionProperty).</summary>
	public const ulong PlayerFight = 32ul;
	/// <summary>Reaches the enemies' fight property (EnemyFightInteractionProperty).</summary>
	public const ulong EnemyFight = 16ul;
	/// <summary>A shot hits enemies through their fight property.</summary>
	public const ulong Hit = EnemyFight;
	/// <summary>Reaches death properties (DeathInteractionProperty).</summary>
	public const ulong Death = 524288ul;
	/// <summary>Reaches AI suggestions (AISuggestionInteractionProperty).</summary>
	public const ulong AISuggestion = 262144ul;
	/// <summary>Id of the water property; the player's swim ability.</summary>
	public const ulong Water = 2097152ul;
	/// <summary>Id of the external movement property.</summary>
	public const ulong ExternalMovement = 1048576ul;
	/// <summary>Id of the player's ground pound property.</summary>
	public const ulong PlayerGroundPound = 4194304ul;
	/// <summary>Marks an enemy that projectiles may hit.</summary>
	public const ulong EnemyHitByProjectile = 8388608ul;
}

/// <summary>One kind of interaction an object offers to partners whose abilities match its id.</summary>
public class InteractionProperty {
	bool _active = true;

	/// <summary>Creates the property; the subclass adds it to its owner with <see cref="InteractionObject.AddProperty"/>.</summary>
	public InteractionProperty(InteractionObject owner) { Owner = owner; }

	/// <summary>The interaction object holding the property.</summary>
	public InteractionObject Owner { get; private set; }

	/// <summary>The property's id bit.</summary>
	public virtual ulong GetId() { return 0; }

	/// <summary>Offers the property to partners.</summary>
	public void Activate() { _active = true; }

	/// <summary>Withdraws the property.</summary>
	public void Deactivate() { _active = false; }

	/// <summary>Whether the property is offered.</summary>
	public bool IsActive() { return _active; }

	internal void SetActive(bool active) { _active = active; }
}

/// <summary>The interaction side of a game object: bounds, abilities (what it reaches) and properties (what it offers).</summary>
public class InteractionObject {
	readonly List<InteractionProperty> _properties = new List<InteractionProperty>();
	ulong _abilities;

	/// <summary>Creates the object and registers it in the world's interaction map.</summary>
	public InteractionObject(GameObject owner, InteractionMap map) {
		Owner = owner;
		Enabled = true;
		map.Add(this);
	}

	/// <summary>The game object this belongs to.</summary>
	public GameObject Owner { get; private set; }

	/// <summary>Disabled objects neither find nor are found.</summary>
	public bool Enabled { get; set; }

	/// <summary>World-space bounds.</summary>
	public RectangleF Bounds { get; set; }

	/// <summary>Turns the given ability bits on.</summary>
	public void ActivateAbility(ulong a) { _abilities |= a; }

	/// <summary>Turns the given ability bits off and returns those of them that were on.</summary>
	public ulong DeactivateAbility(ulong a) {
		ulong was = _abilities & a;
		_abilities &= ~a;
		return was;
	}

	/// <summary>Whether any of the given ability bits is on.</summary>
	public bool HasAbility(ulong a) { return (_abilities & a) != 0; }

	/// <summary>Activates the properties whose id is in the mask.</summary>
	public void ActivateProperty(ulong a) {
		foreach (var p in _properties)
			if ((p.GetId() & a) != 0) p.SetActive(true);
	}

	/// <summary>Deactivates the properties whose id is in the mask and returns the ids of those that were active.</summary>
	public ulong DeactivateProperty(ulong a) {
		ulong was = 0;
		foreach (var p in _properties) {
			if ((p.GetId() & a) == 0) continue;
			if (p.IsActive()) was |= p.GetId();
			p.SetActive(false);
		}
		return was;
	}

	/// <summary>The active property with the given id, or null.</summary>
	public InteractionProperty GetProperty(ulong id) {
		foreach (var p in _properties)
			if ((p.GetId() & id) != 0 && p.IsActive()) return p;
		return null;
	}

	/// <summary>Adds a property, active or not.</summary>
	public void AddProperty(InteractionProperty p, bool active) {
		p.SetActive(active);
		_properties.Add(p);
	}

	/// <summary>The ids of the active properties.</summary>
	internal ulong ActiveProperties {
		get {
			ulong m = 0;
			foreach (var p in _properties)
				if (p.IsActive()) m |= p.GetId();
			return m;
		}
	}

	internal ulong Abilities { get { return _abilities; } }
}

/// <summary>All interaction objects of a world.</summary>
public class InteractionMap {
	internal readonly List<InteractionObject> Items = new List<InteractionObject>();

	internal void Add(InteractionObject o) { Items.Add(o); }

	internal void RemoveOwner(GameObject owner) { Items.RemoveAll(i => i.Owner == owner); }
}

/// <summary>Finds the interaction partners of an object.</summary>
public class InteractionHandler {
	readonly InteractionMap _map;

	internal InteractionHandler(InteractionMap map) { _map = map; }

	/// <summary>
	/// Fills <paramref name="result"/> with the enabled objects whose bounds overlap those of <paramref name="o"/> and that
	/// offer an active property matching one of its abilities. The caller executes the partners' properties.
	/// </summary>
	public void Intersect(InteractionObject o, CollisionQueryResult<InteractionObject> result) {
		result.Clear();
		if (!o.Enabled || o.Abilities == 0 || IsGone(o)) return;
		foreach (var p in _map.Items) {
			if (p == o || !p.Enabled || IsGone(p)) continue;
			if ((p.ActiveProperties & o.Abilities) == 0) continue;
			if (CollisionHandler.Overlap(o.Bounds, p.Bounds)) result.Add(p);
		}
	}

	static bool IsGone(InteractionObject o) { return o.Owner != null && o.Owner.Terminated; }
}
}
