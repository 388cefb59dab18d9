/*
 * Runs the in-game pause screen: it loads a separate pause-menu world and, once that world is
 * initialized, wires its GUI groups and buttons to the owning Ingame state. It draws the menu over
 * the game world. Activate resets the menu to the main group, pauses audio and fills in level
 * statistics; Deactivate resumes audio. Load must have initialized the menu world before Activate,
 * because Activate uses the manager found in OnInitializeGameWorld.
 */
using System;
using Game;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Input;
using Protein.Types;

namespace Game
{
	public class IngamePause
	{
		private Ingame Owner;

		private GameWorld			_world;
		
		private GUIManager			_manager;
		
		private GUIScreenHowToPlay	_howToPlayScreen;

		private GUIScreenSettings	_settingsScreen;	

		private GUIScreenCredits	_creditsScreen;

		private GUIScreenRestartLevel _restartScreen;


		public IngamePause(Ingame owner)
		{ 
			Owner = owner;
		}
			
		public void Load(IGameContentManager content)
		{
			_world = content.Load<GameWorld>(GameContentManager.CombineLevelPath("pausemenu"));
			// The handler is attached before Initialize is called, so it is in place for that
			// call. A loaded world that is the owner's own world is not initialized again here.
			_world.Initialized += OnInitializeGameWorld;
			if(_world != Owner.World)
			{
				_world.Initialize(Owner.Game, content);
			}
		}
		
		public void Unload()
		{
			if (_world != null)
			{
				_world.Dispose();
				_world = null;
			}
			_manager = null;
			_restartScreen = null;
			_settingsScreen = null;
			_creditsScreen = null;
			_restartScreen = null;
		}

		private void OnInitializeGameWorld(object sender, EventArgs args)
		{
			// The manager is found by its UID in the loaded pause level, and every handler and
			// screen below depends on it.
			_manager = _world.FindByUID("guimanager") as GUIManager;
			
			_manager.Connect("main", OnShowMain);
			
			_manager.ConnectPush("main.resume", OnPushResume);
			_manager.ConnectPush("quit.yes", OnPushQuit);
			
			_manager.ConnectPush("restartcheckpoint.yes", OnPushRestartFromLastCheckpoint);


			_restartScreen = new GUIScreenRestartLevel(_manager, "restart");
			
			_howToPlayScreen = new GUIScreenHowToPlay(_manager,"howtoplay","loc_howtoplay_page");
			
			_manager.ConnectPush("options.tutorial", OnPushHowToPlay);
			
			_settingsScreen = new GUIScreenSettings(_manager,"settings",false);
			_manager.ConnectPush("options.settings", OnPushSettings);
			
			_creditsScreen = new GUIScreenCredits(_manager.GetWidget("credits.text"));
			_manager.Connect("credits", OnShowCredits, null, OnUpdateCredits);
		}
		

		
		private void OnShowMain(GUIGroup sender, bool show)
		{
			if ( !show )
				return;
			
			// Restart from checkpoint is enabled only when a checkpoint can be restored and that
			// checkpoint is not the level start.
			var w = _manager.GetWidget("main.restartcheckpoint");
			if (w != null)
				w.Enabled = Owner.World.CheckpointedHandler.IsRestorable && !Owner.World.CheckpointedHandler.LastCheckpoint.IsLevelStart;
		}
		
		
		private void OnPushResume(GUIWidget sender, ref GUIWidgetClickEventArgs args)
		{
			Owner.Switch("game");
		}

		private void OnPushRestartFromLastCheckpoint(GUIWidget sender, ref GUIWidgetClickEventArgs args)
		{
			Owner.RestartFromLastCheckpoint();
		}

		private void OnPushQuit(GUIWidget sender, ref GUIWidgetClickEventArgs args)
		{
			Owner.QuitToMenu();
		}
		
		
		private void OnPushHowToPlay(GUIWidget sender, ref GUIWidgetClickEventArgs args)
		{
			_howToPlayScreen.Activate();
		}

		
		private void OnPushSettings(GUIWidget sender, ref GUIWidgetClickEventArgs args)
		{
			_settingsScreen.Activate();
		}
		
		private void OnShowCredits(GUIGroup sender, bool show)
		{
			if ( show==true )
			{
				_creditsScreen.Activate();
			}
		}
		
		private void OnUpdateCredits(GUIGroup sender, GameTime gameTime)
		{
			_creditsScreen.Update(gameTime);
		}
		
		
		
		
		
		public void Activate(object data)
		{
			// Each time the pause opens, it starts from a centred camera, a reset menu and the
			// main group.
			_world.Camera.SetPosition(Vector2.Zero);
			_manager.Reset();
			_manager.PushGroup("main","main.resume",true);
			
			Owner.PauseAudio(true);
			
			ShowLevelStats();
		}
		
		private void ShowLevelStats()
		{
			// The time text stays empty when no world statistics exist, so the time widget is
			// cleared.
			string timetext = String.Empty;

			var statistic = Owner.Game.GameStatistic;
			var world = statistic.World;
			var info = statistic.WorldInfo;
			
			if (world != null)
			{
				var levelStats = new GUIHelperLevelStats(_manager,info,world);
					
				levelStats.UpdateDetails("main");
					
				// The completion time is cut to a whole number before it is formatted.
				timetext = ((int)statistic.GameCompletiontime).ToPrettyString();
			}

			var txt = _manager.GetWidget("main.time.value") as GUITextWidget;
			if (txt != null)
				txt.ComposedText = timetext;
		}
		
		public void Deactivate()
		{
			Owner.PauseAudio(false);
			
			GC.Collect();
		}
		
		public void Update(GameTime gameTime)
		{
			// The pause input switches back to the game, and the menu world is not updated on that
			// frame.
			if ( Owner.CheckToPause())
			{
				Owner.Switch("game");
				return;
			}

			_world.Update(gameTime);
		}
		
		public void Draw()
		{
			Owner.ApplyGamePassMatrices();
			
			// The game world is drawn first with the game matrices. The background and foreground
			// passes then get the menu camera's view, so the menu world draws with its own camera.
			Owner.World.Draw();
			
			Painter.SetViewMatrix(PaintPass.BackgroundFar, _world.Camera.ViewMatrix);
			Painter.SetViewMatrix(PaintPass.BackgroundObjects, _world.Camera.ViewMatrix);
			Painter.SetViewMatrix(PaintPass.ForegroundFar, _world.Camera.ViewMatrix);
			Painter.SetViewMatrix(PaintPass.ForegroundObjects, _world.Camera.ViewMatrix);
			
			_world.Draw();
		}
    }
}
