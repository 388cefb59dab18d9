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
public partial class GameStateHandler {
	public GameStateHandler() { }
	public HashString Current { get; set; }
	public bool IsTransitioning { get; set; }
	public void Register(HashString name, Action<object> activate, Action deactivate, Action<GameTime> update, Action draw) { throw new NotImplementedException(); }
	public void Switch(HashString name, object data = null, GameStateChangeDelegate change = null, IGameStateTransition enter = null, IGameStateTransition leave = null) { throw new NotImplementedException(); }
	public void Update(GameTime gt) { throw new NotImplementedException(); }
	public void Draw() { throw new NotImplementedException(); }
}
}
