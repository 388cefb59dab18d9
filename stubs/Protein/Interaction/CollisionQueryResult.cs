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
public partial class CollisionQueryResult<T> {
	public CollisionQueryResult() { }
	public bool Left { get; set; }
	public bool Right { get; set; }
	public bool Top { get; set; }
	public bool Bottom { get; set; }
	public bool None { get; set; }
	public Vector2 Movement { get; set; }
	public int Count { get; set; }
	public T this[int index] { get { throw new NotImplementedException(); } set { } }
	public void Clear() { throw new NotImplementedException(); }
}
}
