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
public static partial class Commandline {
	public static void Parse(string[] args) { throw new NotImplementedException(); }
	public static bool GetBool(string name, bool def) { throw new NotImplementedException(); }
	public static int GetInt(string name, int def) { throw new NotImplementedException(); }
	public static string GetString(string name, string def) { throw new NotImplementedException(); }
	public static bool Exists(string name) { throw new NotImplementedException(); }
	public static void SetParam(string name, bool value) { throw new NotImplementedException(); }
}
}
