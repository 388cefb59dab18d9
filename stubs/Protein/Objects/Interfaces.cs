// Stands in for the Protein engine's game object contracts, each as its implementers in the game declare it.
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace Protein {

/// <summary>A checkpoint the world's checkpoint handler restores to.</summary>
public interface ICheckpoint {
	/// <summary>Whether it is the level's start.</summary>
	bool IsLevelStart { get; }
}

/// <summary>An object with a collision rectangle in the world's collision map.</summary>
public interface ICollidableObject {
	/// <summary>The collision rectangle.</summary>
	CollisionObject Collision { get; }
}

/// <summary>An object taking part in interactions.</summary>
public interface IInteractableObject {
	/// <summary>Its interaction object.</summary>
	InteractionObject Interaction { get; }
}

/// <summary>An object linking to other objects by UID.</summary>
public interface ILinkProviderGameObject {
	/// <summary>Adds the UIDs it links to.</summary>
	void GetLinks(ICollection<HashString> dest);
}

/// <summary>An object whose paint pass can be changed.</summary>
public interface IPaintPassableGameObject {
	/// <summary>The pass it draws in.</summary>
	PaintPass Pass { get; set; }
}

/// <summary>The object the player controls; the camera follows it.</summary>
public interface IPlayableGameObject {
	/// <summary>World position.</summary>
	Vector2 Position { get; }
}

/// <summary>An object a world pool hands out again and again.</summary>
public interface IPoolableGameObject {
	/// <summary>Whether it belongs to a pool.</summary>
	bool IsPooled { get; set; }
}

/// <summary>An object that reacts to trigger actions.</summary>
public interface ITriggerableObject {
	/// <summary>The actions it reacts to.</summary>
	TriggerAction SupportedTriggerActions { get; }

	/// <summary>Handles a trigger; returns whether it was handled.</summary>
	bool OnTrigger(GameObject sender, TriggerEventArgs args);
}
}
