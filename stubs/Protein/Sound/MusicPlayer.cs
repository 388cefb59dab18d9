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
public partial class MusicPlayer : Singleton<MusicPlayer>, IGameComponent {
	public void Initialize() { throw new NotImplementedException(); }
	public bool Contains(HashString name) { throw new NotImplementedException(); }
	public Song ActiveSong { get; set; }
	public float MaxMusicVolume { get; set; }
	public TimeSpan PlayPosition { get; set; }
	public void Add(HashString name, Song song) { throw new NotImplementedException(); }
	public void Load(HashString name, ContentManager content) { throw new NotImplementedException(); }
	public void Play(HashString name, bool loop) { throw new NotImplementedException(); }
	public void Change(HashString name, bool loop) { throw new NotImplementedException(); }
	public void Stop() { throw new NotImplementedException(); }
	public void Pause() { throw new NotImplementedException(); }
	public void Resume() { throw new NotImplementedException(); }
	public void Clear() { throw new NotImplementedException(); }
}
}
