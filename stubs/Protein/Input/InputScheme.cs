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
public partial class InputScheme {
	public InputScheme() { }
	public void Add(InputBinding b) { throw new NotImplementedException(); }
	public void Update(GameTime gt) { throw new NotImplementedException(); }
	public bool GetPressed(string name) { throw new NotImplementedException(); }
	public bool GetClicked(string name) { throw new NotImplementedException(); }
	public bool GetReleased(string name) { throw new NotImplementedException(); }
	public float GetValue(string name, bool x = false) { throw new NotImplementedException(); }
	public float GetClickedMilliseconds(string name) { throw new NotImplementedException(); }
	public float GetPressedMilliseconds(string name) { throw new NotImplementedException(); }
	public InputBindingState GetState(string name) { throw new NotImplementedException(); }
}
}
