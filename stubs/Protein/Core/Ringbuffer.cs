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
public partial class Ringbuffer<T> {
	public Ringbuffer(int capacity) { }
	public int Count { get; set; }
	public T this[int i] { get { throw new NotImplementedException(); } set { } }
	public void Add(T item) { throw new NotImplementedException(); }
	public void Clear() { throw new NotImplementedException(); }
}
}
