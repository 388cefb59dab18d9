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
public partial class GuideProxy : Singleton<GuideProxy> {
	public bool IsTrialMode { get; set; }
	public bool IsVisible { get; set; }
	public void Initialize(Game game) { throw new NotImplementedException(); }
	public bool AllowCommunication(PlayerIndex p) { throw new NotImplementedException(); }
	public bool AllowLeaderboard(PlayerIndex p) { throw new NotImplementedException(); }
	public bool AllowPurchaseContent(PlayerIndex p) { throw new NotImplementedException(); }
	public void ShowComposeMessage(PlayerIndex p, string text) { throw new NotImplementedException(); }
	public void ShowMarketplace(PlayerIndex p) { throw new NotImplementedException(); }
	public void ShowSignIn(int panes, bool onlineOnly) { throw new NotImplementedException(); }
	public bool IsSignedIn(PlayerIndex p) { throw new NotImplementedException(); }
	public bool IsGuest(PlayerIndex p) { throw new NotImplementedException(); }
	public SignedInGamer GetGamer(PlayerIndex p) { throw new NotImplementedException(); }
	public string GetGamertag(PlayerIndex p) { throw new NotImplementedException(); }
	public GameDifficulty PreferredDifficulty(PlayerIndex p) { throw new NotImplementedException(); }
	public IAsyncResult BeginShowMessageBox(string title, string text, IEnumerable<string> buttons, int focusButton, MessageBoxIcon icon, AsyncCallback callback, object state) { throw new NotImplementedException(); }
	public int? EndShowMessageBox(IAsyncResult result) { throw new NotImplementedException(); }
	public IAsyncResult BeginShowKeyboardInput(PlayerIndex p, string title, string description, AsyncCallback callback, object state) { throw new NotImplementedException(); }
	public string EndShowKeyboardInput(IAsyncResult result) { throw new NotImplementedException(); }
}
}
