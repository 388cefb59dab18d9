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
public partial class SoundManager {
	public AudioListener Listener { get; set; }
	public void Play(HashString name) { throw new NotImplementedException(); }
	public Cue CreateInstance(HashString name) { throw new NotImplementedException(); }
	public AudioEmitter ObtainEmitter() { throw new NotImplementedException(); }
	public void RecycleEmitter(AudioEmitter e) { throw new NotImplementedException(); }
}
}
