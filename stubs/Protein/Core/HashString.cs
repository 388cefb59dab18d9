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
public partial struct HashString {
	public HashString(string s) { }
	public static HashString Empty { get; set; }
	public static bool IsNullOrEmpty(HashString s) { throw new NotImplementedException(); }
	public static void FunctionalTest() { throw new NotImplementedException(); }
	public static implicit operator HashString(string s) { throw new NotImplementedException(); }
	public static implicit operator string(HashString s) { throw new NotImplementedException(); }
	public static bool operator ==(HashString a, HashString b) { throw new NotImplementedException(); }
	public static bool operator !=(HashString a, HashString b) { throw new NotImplementedException(); }
}
}
