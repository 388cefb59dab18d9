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
public partial class GameWorldObjectReplacer<T> : IGameWorldOptimizer where T : GameObject {
	public MapStub Data { get; set; }
	protected virtual void Replace(List<GameObject> items, T item) { throw new NotImplementedException(); }
	protected virtual bool IsMatch(GameObject a) { throw new NotImplementedException(); }
}
}
