// Stands in for the Protein engine's trigger system: trigger actions sent to objects by UID, the default reaction any game
// object has to them, and the trigger zone that sends them when the player enters or leaves it.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Protein {

/// <summary>Actions a trigger sends (flags, so objects can list what they support).</summary>
[Flags]
public enum TriggerAction {
	/// <summary>No action.</summary>
	None = 0,
	/// <summary>Switch on (message boxes, falling hazards).</summary>
	Activate = 1,
	/// <summary>Switch off (spelt as the game spells it).</summary>
	Decativate = 2,
	/// <summary>Start a waiting object.</summary>
	Enable = 4,
	/// <summary>Run the object's action (sounds).</summary>
	Execute = 8,
	/// <summary>Bring a removed object back.</summary>
	Insert = 16,
	/// <summary>Remove the object until a checkpoint restores it.</summary>
	Remove = 32,
	/// <summary>Remove the object for good.</summary>
	Delete = 64,
	/// <summary>Take the object out of sight.</summary>
	Hide = 128,
	/// <summary>Remove or insert the object.</summary>
	Toggle = 256,
	/// <summary>Start a waiting elevator.</summary>
	DrawOn = 512,
	/// <summary>Show the boss part of the HUD.</summary>
	ShowHUD = 1024,
	/// <summary>The player's action button A.</summary>
	ActionButtonA = 2048,
	/// <summary>The player's action button B.</summary>
	ActionButtonB = 4096,
}

/// <summary>A trigger sent to an object.</summary>
public class TriggerEventArgs : EventArgs {
	/// <summary>Creates the arguments of an action.</summary>
	public TriggerEventArgs(TriggerAction action) { Action = action; }

	/// <summary>The action.</summary>
	public TriggerAction Action { get; private set; }
}

/// <summary>The reaction every game object has to the actions that insert and remove it.</summary>
public class TriggerableGameObjectAdapter {
	readonly GameObject _owner;

	/// <summary>Wraps an object.</summary>
	public TriggerableGameObjectAdapter(GameObject owner) { _owner = owner; }

	/// <summary>Insert, Remove, Delete, Hide and Toggle.</summary>
	public TriggerAction SupportedTriggerActions {
		get { return TriggerAction.Insert | TriggerAction.Remove | TriggerAction.Delete | TriggerAction.Hide | TriggerAction.Toggle; }
	}

	/// <summary>Removes or inserts the object; returns whether the action was one of those.</summary>
	public bool OnTrigger(GameObject sender, TriggerEventArgs args) {
		switch (args.Action) {
		case TriggerAction.Remove:
		case TriggerAction.Hide:
			_owner.Terminated = true;
			return true;
		case TriggerAction.Delete:
			_owner.Terminated = true;
			if (_owner.World != null) _owner.World.CheckpointedHandler.Ignore(_owner);
			return true;
		case TriggerAction.Insert:
			Insert();
			return true;
		case TriggerAction.Toggle:
			if (_owner.Terminated) Insert();
			else _owner.Terminated = true;
			return true;
		}
		return false;
	}

	void Insert() {
		_owner.Terminated = false;
		var collidable = _owner as ICollidableObject;
		if (collidable != null && collidable.Collision != null) collidable.Collision.Enabled = true;
	}
}

/// <summary>A zone that sends <see cref="EnterAction"/> to its targets when the player enters it and <see cref="LeaveAction"/> when it leaves.</summary>
public class TriggerObject : InvisibleGameObject {
	int _snapshotTickets;
	bool _inside;

	/// <summary>Creates a zone usable without limit.</summary>
	public TriggerObject() {
		Targets = new List<HashString>();
		Tickets = -1;
		EditorCaption = "Trigger";
	}

	/// <summary>UIDs of the objects triggered.</summary>
	[ContentSerializer(Optional = true)]
	public List<HashString> Targets { get; set; }

	/// <summary>Action sent when the player enters.</summary>
	[ContentSerializer(Optional = true)]
	public TriggerAction EnterAction { get; set; }

	/// <summary>Action sent when the player leaves.</summary>
	[ContentSerializer(Optional = true)]
	public TriggerAction LeaveAction { get; set; }

	/// <summary>How often the zone fires on entering; negative is unlimited.</summary>
	[ContentSerializer(Optional = true)]
	public int Tickets { get; set; }

	/// <inheritdoc/>
	public override void Snapshot() {
		base.Snapshot();
		_snapshotTickets = Tickets;
	}

	/// <inheritdoc/>
	public override void Reset() {
		base.Reset();
		Tickets = _snapshotTickets;
		_inside = false;
	}

	/// <inheritdoc/>
	public override void Update(GameTime gameTime) {
		base.Update(gameTime);
		IPlayableGameObject player = World.Playable;
		bool inside = player != null && !((GameObject)player).Terminated && EditorBounds.ContainsPt(player.Position);
		if (inside && !_inside && Tickets != 0) {
			if (Tickets > 0) Tickets--;
			Send(EnterAction);
			World.CheckpointedHandler.Add(this);
		} else if (!inside && _inside) {
			Send(LeaveAction);
		}
		_inside = inside;
	}

	/// <inheritdoc/>
	public override void Copy(GameObject dest) {
		base.Copy(dest);
		var d = dest as TriggerObject;
		if (d == null) return;
		d.Targets = new List<HashString>(Targets);
		d.EnterAction = EnterAction;
		d.LeaveAction = LeaveAction;
		d.Tickets = Tickets;
	}

	void Send(TriggerAction action) {
		if (action == TriggerAction.None) return;
		foreach (var uid in Targets) {
			var target = World.FindByUID(uid) as ITriggerableObject;
			if (target != null) target.OnTrigger(this, new TriggerEventArgs(action));
		}
	}
}
}
