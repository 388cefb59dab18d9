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
public partial class LOC : Singleton<LOC> {
	public string this[HashString id] { get { throw new NotImplementedException(); } set { } }
	public LanguageId Language { get; set; }
	public bool Exists(HashString id) { throw new NotImplementedException(); }
	public void Add(List<Entry> entries) { throw new NotImplementedException(); }
}
public partial class LOC {
	public partial class Entry {
	}
}
public partial class LOC {
	public enum LanguageId {
		DE,
		EN,
		ES,
		English,
		FR,
		IT,
	}
}
}
