// Stands in for the Protein engine's checkpoint handling: at a checkpoint the objects that marked their new state (Add)
// take a snapshot and those that ended stay gone; a restore revives and resets every other object that takes part, so
// the world returns to the state of the last checkpoint. Ignored objects (collected diamonds), pooled objects and the
// types in World.IgnoreSerializeObjects take no part.
using System.Collections.Generic;

namespace Protein {

/// <summary>Snapshot and restore of a world's objects at checkpoints.</summary>
public class CheckpointedHandler {
	readonly GameWorld _world;
	readonly HashSet<GameObject> _added = new HashSet<GameObject>();
	readonly HashSet<GameObject> _ignored = new HashSet<GameObject>();
	readonly HashSet<GameObject> _gone = new HashSet<GameObject>();

	internal CheckpointedHandler(GameWorld world) { _world = world; }

	/// <summary>Whether a checkpoint was reached.</summary>
	public bool IsRestorable { get { return LastCheckpoint != null; } }

	/// <summary>The checkpoint of the last <see cref="Clear"/>.</summary>
	public ICheckpoint LastCheckpoint { get; private set; }

	/// <summary>Marks an object whose new state the next checkpoint keeps.</summary>
	public void Add(GameObject o) { _added.Add(o); }

	/// <summary>Whether the object is marked since the last checkpoint.</summary>
	public bool IsAdded(GameObject o) { return _added.Contains(o); }

	/// <summary>Excludes an object from restores: it stays as it is (collected, used up).</summary>
	public void Ignore(GameObject o) { _ignored.Add(o); }

	/// <summary>Reaches a checkpoint: marked objects take a snapshot, or stay gone if they ended.</summary>
	public void Clear(ICheckpoint c) {
		LastCheckpoint = c;
		foreach (var o in _added) {
			if (o.Terminated) _gone.Add(o);
			else o.Snapshot();
		}
		_added.Clear();
	}

	/// <summary>Returns the world to the last checkpoint: revives and resets the objects taking part, empties the pools.</summary>
	public void Restore(GameWorld w) {
		foreach (var o in w.ObjectsInOrder) {
			if (_ignored.Contains(o) || _gone.Contains(o) || w.IgnoresSerialize(o)) continue;
			if (w.IsPooled(o)) {
				o.Reset();
				o.Terminated = true;
				continue;
			}
			o.Terminated = false;
			o.Reset();
		}
		_added.Clear();
	}

	// A restart of the world: everything takes part again.
	internal void Forget() {
		_added.Clear();
		_ignored.Clear();
		_gone.Clear();
	}
}
}
