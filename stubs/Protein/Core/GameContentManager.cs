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
public partial class GameContentManager : ContentManager, IGameContentManager {
	public GameContentManager(IServiceProvider sp, string root) : base(sp, root) { }
	public static string CombineLevelPath(string f) { throw new NotImplementedException(); }
	public static string CombineFontPath(string f) { throw new NotImplementedException(); }
	public static string CombineMusicPath(string f) { throw new NotImplementedException(); }
	public static string CombineSoundPath(string f) { throw new NotImplementedException(); }
	public static string CombineTextPath(string f) { throw new NotImplementedException(); }
	public static string CombineTexturePath(string f) { throw new NotImplementedException(); }
	public static void Enumerate(string root) { throw new NotImplementedException(); }
	public void NeverUnload(IEnumerable<HashString> files) { throw new NotImplementedException(); }
}
}
