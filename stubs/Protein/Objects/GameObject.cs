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
public partial class GameObject {
	public GameObject() { }
	public Game Game { get; set; }
	public GraphicsDevice GraphicsDevice { get; set; }
	public GameWorld World { get; set; }
	public HashString UID { get; set; }
	public Vector2 Position { get; set; }
	public Vector2 TransformedPosition { get; set; }
	public float Depth { get; set; }
	public float LayerDepth { get; set; }
	public MapLayerId LayerId { get; set; }
	public GameObjectPriority Priority { get; set; }
	public bool Active { get; set; }
	public bool Terminated { get; set; }
	public RectangleF EditorBounds { get; set; }
	public RectangleF ActivationBounds { get; set; }
	public ActivationRectangleMode ActivationBoundsMode { get; set; }
	public static Vector2 DefaultActivationRectangleExtends { get; set; }
	public static Color DefaultBoundsOutlineColor { get; set; }
	public static float GetDepth(MapLayerId layer, float depth) { throw new NotImplementedException(); }
	public virtual void Initialize() { throw new NotImplementedException(); }
	public virtual void Activate() { throw new NotImplementedException(); }
	public virtual void Deactivate() { throw new NotImplementedException(); }
	public virtual void Reset() { throw new NotImplementedException(); }
	public virtual void Snapshot() { throw new NotImplementedException(); }
	public virtual void Update(GameTime gameTime) { throw new NotImplementedException(); }
	public virtual void Draw() { throw new NotImplementedException(); }
	public virtual void Copy(GameObject dest) { throw new NotImplementedException(); }
	public virtual void Editor_Draw() { throw new NotImplementedException(); }
	public virtual void Editor_Update(GameTime gameTime) { throw new NotImplementedException(); }
	public virtual void Editor_Drag(Vector2 position) { throw new NotImplementedException(); }
	public virtual float Editor_GetPickQuality(Vector2 position) { throw new NotImplementedException(); }
	public virtual void Editor_ResizeBounds(RectangleF bounds) { throw new NotImplementedException(); }
	public virtual bool Editor_IsResizable() { throw new NotImplementedException(); }
	protected virtual bool ValidateTrail(Trail trail) { throw new NotImplementedException(); }
}
}
