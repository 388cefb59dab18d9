using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.Graphics;

namespace Game
{
    /// <summary>
    /// The ghost of the level: records the player's position on each frame of a run, and plays the level's best run
    /// back beside the player, frame by frame from the run's start, while the setting shows the ghost.
    /// </summary>
    public class IngameGhost : IGhostService
    {
        private Ingame _owner;
        /// <summary>
        /// Number of Update calls since Begin.
        /// </summary>
        private int _frame;

        public GhostRecorder GhostRecorder { get; private set; }

        public IngameGhost(Ingame owner)
        {
            _owner = owner;
            GhostRecorder = new GhostRecorder();
        }

        /// <summary>
        /// A run begins (level start and restart): a new recording, and the playback from the start.
        /// </summary>
        public void Begin()
        {
            // Any recording of an earlier run is discarded.
            GhostRecorder = new GhostRecorder();
            _frame = 0;
        }

        /// <summary>
        /// One frame of the run.
        /// </summary>
        public void Update()
        {
            // Frames are counted even without a player, so playback stays in step with the run.
            if (_owner.Player != null)
                GhostRecorder.Record(_owner.Player.Position);
            _frame++;
        }

        /// <summary>
        /// Draws the best run's position of this frame as a translucent copy of the player.
        /// </summary>
        public void Draw()
        {
            GameStatistic statistic = _owner.Game.GameStatistic;
            DrawableGameObject player = _owner.Player as DrawableGameObject;

            if (!statistic.Config.ShowGhost || statistic.World == null || player == null || player.Animator.Frame == null)
                return;

            PlayerGhostTape tape = statistic.World.GhostTape;
            // Draw follows Update, so this frame's entry is _frame - 1. After the first Update
            // (_frame 1) it draws tape[0]. Before it (-1) or past the tape's end, nothing is
            // drawn.
            int frame = _frame - 1;
            if (frame < 0 || frame >= tape.Count)
                return;

            SpriteFrame spriteFrame = player.Animator.Frame;
            // Alpha 0.4, drawn in the pass of the player's own map layer.
            Painter.DrawSprite(PaintJobTransformMode.World, player.Texture, spriteFrame.TexFrame, tape[frame], player.Depth, new Color(1.0f, 1.0f, 1.0f, 0.4f), 0.0f, spriteFrame.Pivot, player.Scale, SpriteEffects.None, PaintBlendMode.NonPremultiplied, PaintDepthStencilMode.ZRead, PaintSamplerStateMode.LinearClamp, _owner.World.Map[player.LayerId].Pass);
        }
    }
}
