// Stands in for the Protein engine's GameWorld: a world (level, menu, loading screen...) read from content with its name,
// layers, objects and sprite sheet; it optimizes and initializes its objects, updates and draws those in the camera's
// activation area in priority order, finds them by UID, keeps object pools and a checkpoint handler, and holds the
// world's camera, collision and interaction handlers, blend values, sounds, particles and vibrations.
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Protein {

/// <summary>A world of game objects.</summary>
public class GameWorld : IDisposable {
	const float ActivationMargin = 128;
	readonly Dictionary<Type, List<GameObject>> _pools = new Dictionary<Type, List<GameObject>>();
	GameObject[] _order;
	bool _initializing, _initialized;

	/// <summary>Creates an empty world.</summary>
	public GameWorld() {
		Objects = new List<GameObject>();
		Layers = new List<MapLayer>();
		SpriteSheet = new SpriteSheet();
		AmbientLightColor = Vector3.One;
		IgnoreSerializeObjects = new List<string>();
		Optimizers = new List<IGameWorldOptimizer>();
		Map = new WorldMap();
		Camera = new Camera();
		BlendValues = new BlendValueManager();
		Sounds = new SoundManager();
		Particles = new ParticleManager();
		CheckpointedHandler = new CheckpointedHandler(this);
		CollisionHandler = new CollisionHandler(Map.Collision);
		InteractionHandler = new InteractionHandler(Map.Interaction);
	}

	/// <summary>Name of the world (a text id).</summary>
	[ContentSerializer(Optional = true)]
	public HashString Name { get; set; }

	/// <summary>The objects, each on the layer its LayerId names (content data; pooled and added objects join it).</summary>
	[ContentSerializer(Optional = true)]
	public List<GameObject> Objects { get; set; }

	/// <summary>Settings of the layers (content data; layers not listed keep their defaults).</summary>
	[ContentSerializer(Optional = true)]
	public List<MapLayer> Layers { get; set; }

	/// <summary>The animations the world's objects show.</summary>
	[ContentSerializer(Optional = true)]
	public SpriteSheet SpriteSheet { get; set; }

	/// <summary>Ambient light the world applies to the Painter.</summary>
	[ContentSerializer(Optional = true)]
	public Vector3 AmbientLightColor { get; set; }

	/// <summary>Always false: there is no editor.</summary>
	public bool Edit { get { return false; } }

	/// <summary>Whether objects show their difficulty range.</summary>
	[ContentSerializerIgnore]
	public bool DebugDifficulty { get; set; }

	/// <summary>The world's camera.</summary>
	public Camera Camera { get; private set; }

	/// <summary>Layers and interaction and collision maps.</summary>
	public WorldMap Map { get; private set; }

	/// <summary>Sound cues of the world.</summary>
	public SoundManager Sounds { get; private set; }

	/// <summary>Particle effects of the world.</summary>
	public ParticleManager Particles { get; private set; }

	/// <summary>Vibrations of the world.</summary>
	public VibrationPlayer Vibrations { get; private set; }

	/// <summary>Values blended over time (camera, light, fog, depth of field).</summary>
	public BlendValueManager BlendValues { get; private set; }

	/// <summary>Checkpoint snapshot and restore.</summary>
	public CheckpointedHandler CheckpointedHandler { get; private set; }

	/// <summary>Collision queries.</summary>
	public CollisionHandler CollisionHandler { get; private set; }

	/// <summary>Interaction queries.</summary>
	public InteractionHandler InteractionHandler { get; private set; }

	/// <summary>Full names of the types that take no part in checkpoints.</summary>
	public List<string> IgnoreSerializeObjects { get; private set; }

	/// <summary>Optimizers run by <see cref="Initialize"/>.</summary>
	public List<IGameWorldOptimizer> Optimizers { get; private set; }

	/// <summary>Raised at the end of <see cref="Initialize"/>.</summary>
	public event EventHandler Initialized;

	/// <summary>Particles alive.</summary>
	public int ActiveParticlesCount { get { return Particles == null ? 0 : Particles.ActiveCount; } }

	internal ContentManager Content { get; private set; }

	internal Microsoft.Xna.Framework.Game Game { get; private set; }

	/// <summary>The first playable object of the world.</summary>
	internal IPlayableGameObject Playable { get; private set; }

	internal GameObject[] ObjectsInOrder {
		get {
			if (_order == null) {
				var list = new List<GameObject>(Objects);
				int index = 0;
				var rank = new Dictionary<GameObject, int>();
				foreach (var o in list) rank[o] = index++;
				list.Sort((a, b) => a.Priority != b.Priority ? a.Priority.CompareTo(b.Priority) : rank[a].CompareTo(rank[b]));
				_order = list.ToArray();
			}
			return _order;
		}
	}

	/// <summary>Optimizes, initializes, snapshots and resets the objects, then raises <see cref="Initialized"/>.</summary>
	public void Initialize(Microsoft.Xna.Framework.Game game, IGameContentManager content) {
		Game = game;
		Content = content as ContentManager;
		Vibrations = new VibrationPlayer(game.Services);

		var items = Objects.FindAll(o => !IsPooled(o));
		foreach (var optimizer in Optimizers) optimizer.Optimize(this, items);
		items.InsertRange(0, Objects.FindAll(IsPooled));
		items.Insert(0, Camera);
		Objects = items;
		foreach (var o in Objects) Register(o);
		Map.Build(Layers, Objects);

		_initializing = true;
		int count = Objects.Count;
		for (int i = 0; i < count; i++) Objects[i].Initialize();
		_initializing = false;
		_initialized = true;

		Playable = (IPlayableGameObject)Objects.Find(o => o is IPlayableGameObject);
		foreach (var o in ObjectsInOrder) o.Snapshot();
		Reset();
		if (Initialized != null) Initialized(this, EventArgs.Empty);
	}

	/// <summary>Restarts the world: every object is revived and reset, pools are emptied, checkpoints forgotten.</summary>
	public void Reset() {
		CheckpointedHandler.Forget();
		foreach (var o in ObjectsInOrder) {
			bool pooled = IsPooled(o);
			if (!pooled) o.Terminated = false;
			o.Reset();
			if (pooled) o.Terminated = true;
		}
	}

	/// <summary>Updates the objects in the camera's activation area, activating and deactivating them as they enter and leave it.</summary>
	public void Update(GameTime gameTime) {
		RectangleF view = Camera.ViewRectangle;
		view = new RectangleF(view.X - ActivationMargin, view.Y - ActivationMargin, view.Width + 2 * ActivationMargin, view.Height + 2 * ActivationMargin);
		int active = 0;
		foreach (var o in ObjectsInOrder) {
			if (o.World != this) continue;
			if (!o.Terminated) {
				bool inside = o == Camera || Camera.Childs.Contains(o) || CollisionHandler.Overlap(o.GetActivationRectangle(), view);
				inside = inside && Map[o.LayerId].Enabled;
				if (inside && !o.Active) {
					o.Active = true;
					o.Activate();
				} else if (!inside && o.Active) {
					o.Active = false;
					o.Deactivate();
				}
				if (o.Active && !o.Terminated) {
					o.Update(gameTime);
					active++;
				}
			}
			if (o.Terminated && o.Active) {
				o.Active = false;
				o.Deactivate();
			}
		}
		Map.Statistic.ActiveTotal = active;
		Particles.Update(gameTime);
		if (Sounds.Listener != null) Sounds.Listener.Position = new Vector3(Camera.ViewRectangle.Center, 0);

		BlendValues.Update(gameTime);
		float zoom;
		Vector2 offset;
		if (BlendValues.TryGet("CameraZoom", out zoom)) Camera.Zoom = zoom;
		if (BlendValues.TryGet("CameraOffset", out offset)) Camera.Offset = offset;
		Camera.SetPosition(Camera.Position); // the view of the new zoom and offset, kept out of restrictions
	}

	/// <summary>Draws the active objects in priority order.</summary>
	public void Draw() {
		foreach (var o in ObjectsInOrder)
			if (o.Active && !o.Terminated && o.World == this && Map[o.LayerId].Enabled) o.Draw();
		Particles.Draw();
	}

	/// <summary>Applies the world's ambient light and its blended light, fog and depth of field to the Painter.</summary>
	public void ApplyPainterSettings() {
		Vector3 ambient;
		Painter.AmbientLightColor = BlendValues.TryGet("AmbientLightColor", out ambient) ? ambient : AmbientLightColor;
		float f;
		Vector3 c;
		bool b;
		if (Painter.Fog != null) {
			if (BlendValues.TryGet("FogEnabled", out f)) Painter.Fog.Enabled = f;
			if (BlendValues.TryGet("FogColor", out c)) Painter.Fog.Color = new Color(c);
			if (BlendValues.TryGet("FogNear", out f)) Painter.Fog.Near = f;
			if (BlendValues.TryGet("FogFar", out f)) Painter.Fog.Far = f;
		}
		if (Painter.DoF != null) {
			if (BlendValues.TryGet("DoFEnabled", out b)) Painter.DoF.Enabled = b;
			if (BlendValues.TryGet("DoFNearBlurIntensity", out f)) Painter.DoF.NearBlurIntensity = f;
			if (BlendValues.TryGet("DoFNearDepthOffset", out f)) Painter.DoF.NearDepthOffset = f;
			if (BlendValues.TryGet("DoFFarBlurIntensity", out f)) Painter.DoF.FarBlurIntensity = f;
			if (BlendValues.TryGet("DoFFarDepthOffset", out f)) Painter.DoF.FarDepthOffset = f;
		}
	}

	/// <summary>Adds an object; the caller initializes it (before initialization the world does).</summary>
	public void Add(GameObject o) {
		Objects.Add(o);
		Register(o);
		Map.Add(o);
		_order = null;
	}

	/// <summary>Takes an object out of the world.</summary>
	public void Remove(GameObject o) {
		if (!Objects.Remove(o)) return;
		if (o.Active) {
			o.Active = false;
			o.Deactivate();
		}
		Map.Remove(o);
		o.World = null;
		_order = null;
	}

	/// <summary>The first object with the UID (pooled copies excepted), or null.</summary>
	public GameObject FindByUID(HashString uid) {
		if (HashString.IsNullOrEmpty(uid)) return null;
		foreach (var o in Objects)
			if (o.UID == uid && !IsPooled(o)) return o;
		return null;
	}

	/// <summary>Makes sure the pool of <paramref name="t"/> holds <paramref name="count"/> objects, resting terminated.</summary>
	public void CreatePool(Type t, int count) {
		List<GameObject> pool;
		if (!_pools.TryGetValue(t, out pool)) _pools[t] = pool = new List<GameObject>();
		while (pool.Count < count) {
			var o = (GameObject)Activator.CreateInstance(t);
			var d = o as DrawableGameObject;
			if (d != null) d.IsPooled = true;
			var p = o as IPoolableGameObject;
			if (p != null) p.IsPooled = true;
			pool.Add(o);
			Add(o);
			if (_initializing || _initialized) o.Initialize();
			if (_initialized) {
				o.Snapshot();
				o.Reset();
			}
			o.Terminated = true;
		}
	}

	/// <summary>A resting object of the pool of <typeparamref name="T"/>, reset and alive, or null when all are in use.</summary>
	public T FromPool<T>() {
		List<GameObject> pool;
		if (!_pools.TryGetValue(typeof(T), out pool)) return default(T);
		GameObject free = pool.Find(o => o.Terminated && !o.Active) ?? pool.Find(o => o.Terminated);
		if (free == null) return default(T);
		free.Reset();
		free.Terminated = false;
		return (T)(object)free;
	}

	/// <summary>Disposes the objects and empties the world.</summary>
	public void Dispose() {
		foreach (var o in Objects) {
			var d = o as IDisposable;
			if (d != null) d.Dispose();
		}
		Objects.Clear();
		_pools.Clear();
		Map.Clear();
		_order = null;
		_initialized = false;
	}

	internal bool IsPooled(GameObject o) {
		foreach (var pool in _pools.Values)
			if (pool.Contains(o)) return true;
		return false;
	}

	internal bool IgnoresSerialize(GameObject o) { return IgnoreSerializeObjects.Contains(o.GetType().FullName); }

	void Register(GameObject o) {
		o.World = this;
		o.Game = Game;
	}
}
}
