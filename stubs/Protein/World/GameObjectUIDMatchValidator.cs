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
public partial class GameObjectUIDMatchValidator : IMatchValidator<MapLayerEntry<GameObject>> {
	public GameObjectUIDMatchValidator() { }
	public HashString UID { get; set; }
	public GameObject LastMatch { get; set; }
	public override void Begin() { throw new NotImplementedException(); }
	public override bool IsMatch(MapLayerEntry<GameObject> item) { throw new NotImplementedException(); }
}
}
