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
public partial class InteractionObject {
	public InteractionObject(GameObject owner, InteractionMap map) { }
	public GameObject Owner { get; set; }
	public bool Enabled { get; set; }
	public RectangleF Bounds { get; set; }
	public void ActivateAbility(ulong a) { throw new NotImplementedException(); }
	public ulong DeactivateAbility(ulong a) { throw new NotImplementedException(); }
	public void ActivateProperty(ulong a) { throw new NotImplementedException(); }
	public ulong DeactivateProperty(ulong a) { throw new NotImplementedException(); }
	public bool HasAbility(ulong a) { throw new NotImplementedException(); }
	public InteractionProperty GetProperty(ulong id) { throw new NotImplementedException(); }
	public void AddProperty(InteractionProperty p, bool b) { throw new NotImplementedException(); }
}
}
