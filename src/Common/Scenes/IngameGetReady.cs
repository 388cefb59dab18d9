/*
 * Runs the get-ready screen shown over the game. Load loads and initializes a separate GUI world,
 * whose initialization hook connects the GUI manager callbacks. Activate pauses audio and opens
 * the main group. Showing that group fills the header with the level name and cycles through
 * localized tips. The resume button switches the owner to "game". Draw paints the paused game
 * world first and then this overlay world with its own camera. Load must come before Activate,
 * because Activate uses the manager.
 */
using System;
using System.Collections.Generic;
using Protein;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;

namespace Game
{
    public class IngameGetReady
    {
        private Ingame Owner;
        private GameWorld _world;
        private GUIManager _manager;
        private List<HashString> _getReadyTexts = new List<HashString>();
        private int _lastTextIndex;

        public IngameGetReady(Ingame owner)
        {
            Owner = owner;

            // Probes keys from loc_getready_text0 to loc_getready_text99 and keeps the ones that
            // exist, so gaps in the numbering are allowed.
            for (int i = 0; i < 100; i++)
            {
                HashString name = string.Format("loc_getready_text{0}", i);
                if (LOC.Instance.Exists(name))
                    _getReadyTexts.Add(name);
            }

            // Starts the tip cycle at a random index. With no texts this is 0, and OnShowMain then
            // skips the tip.
            _lastTextIndex = Math2.Random.Next(_getReadyTexts.Count);
        }

        public void Load(IGameContentManager content)
        {
            _world = content.Load<GameWorld>(GameContentManager.CombineLevelPath("getready"));
            // Subscribed before Initialize so that initializing the world reaches
            // OnInitializeGameWorld.
            _world.Initialized += OnInitializeGameWorld;

            // The world is initialized only when it is not the same object as the owner's world.
            if (_world != Owner.World)
                _world.Initialize(Owner.Game, content);
        }

        public void Unload()
        {
            if (_world != null)
            {
                _world.Dispose();
                _world = null;
            }

            _manager = null;
        }

        private void OnInitializeGameWorld(object sender, EventArgs args)
        {
            // The GUI world must contain an object with UID "guimanager" of type GUIManager,
            // because the calls below use the result without a null check.
            _manager = _world.FindByUID("guimanager") as GUIManager;

            _manager.Connect("main", OnShowMain, null, null);
            _manager.ConnectPush("main.text", OnPushResume);
        }

        private void OnShowMain(GUIGroup sender, bool show)
        {
            if (!show)
                return;

            GUITextWidget widget = _manager.GetWidget("main.header") as GUITextWidget;
            if (widget != null)
                widget.ComposedText = LOC.Instance[Owner.World.Name];

            widget = _manager.GetWidget("main.text") as GUITextWidget;
            if (widget != null && _getReadyTexts.Count > 0)
            {
                // The index cycles through the texts with a modulo. With 3 texts, indices 2, 3 and
                // 4 show texts 2, 0 and 1.
                widget.ComposedText = LOC.Instance[_getReadyTexts[_lastTextIndex % _getReadyTexts.Count]];
                _lastTextIndex++;
            }
        }

        private void OnPushResume(GUIWidget sender, ref GUIWidgetClickEventArgs args)
        {
            Owner.Switch("game", null, null, null, null);
        }

        public void Activate(object data)
        {
            // Updates the game world once with zero elapsed time, which adds no time before it is
            // drawn behind the overlay.
            Owner.World.Update(GameTimeHelper.Zero);
            _world.Camera.SetPosition(Vector2.Zero);

            _manager.Reset();
            // Resets the GUI and opens the main group with "main.resume" passed as the second
            // argument, which brings OnShowMain into play.
            _manager.PushGroup("main", "main.resume", true);

            Owner.PauseAudio(true);
        }

        public void Deactivate()
        {
            Owner.PauseAudio(false);
        }

        public void Update(GameTime gameTime)
        {
            _world.Update(gameTime);
        }

        public void Draw()
        {
            // The game world is drawn with the game's own matrices, so it appears unchanged behind
            // the overlay.
            Owner.ApplyGamePassMatrices();
            Owner.World.Draw();

            // Both screen passes use the overlay world's camera, which Activate placed at the
            // origin.
            Painter.SetViewMatrix(PaintPass.ScreenBackground, _world.Camera.ViewMatrix);
            Painter.SetViewMatrix(PaintPass.ScreenForeground, _world.Camera.ViewMatrix);
            _world.Draw();
        }
    }
}
