// SKELETON (generated): replace with the real stand-in
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Protein.Graphics;
using System.Drawing.Design;

namespace Protein {
public partial class GameWorld : IDisposable {
	public HashString Name { get; set; }
	public bool Edit { get; set; }
	public bool DebugDifficulty { get; set; }
	public Camera Camera { get; set; }
	public MapStub Map { get; set; }
	public SpriteSheet SpriteSheet { get; set; }
	public SoundManager Sounds { get; set; }
	public ParticleManager Particles { get; set; }
	public VibrationPlayer Vibrations { get; set; }
	public BlendValueManager BlendValues { get; set; }
	public CheckpointedHandler CheckpointedHandler { get; set; }
	public CollisionHandler CollisionHandler { get; set; }
	public InteractionHandler InteractionHandler { get; set; }
	public List<string> IgnoreSerializeObjects { get; set; }
	public List<IGameWorldOptimizer> Optimizers { get; set; }
	public event EventHandler Initialized;
	public void Initialize(Game game, IGameContentManager content) { throw new NotImplementedException(); }
	public void Update(GameTime gameTime) { throw new NotImplementedException(); }
	public void Draw() { throw new NotImplementedException(); }
	public void Reset() { throw new NotImplementedException(); }
	public void Dispose() { throw new NotImplementedException(); }
	public void ApplyPainterSettings() { throw new NotImplementedException(); }
	public void Add(GameObject o) { throw new NotImplementedException(); }
	public void Remove(GameObject o) { throw new NotImplementedException(); }
	public int ActiveParticlesCount { get; set; }
	public GameObject FindByUID(HashString uid) { throw new NotImplementedException(); }
	public void CreatePool(Type t, int count) { throw new NotImplementedException(); }
	public T FromPool<T>() { throw new NotImplementedException(); }
}
}
