/*
 * Runs active play inside the in-game state. Each frame it updates and draws the world and the
 * ghost, advances the game statistics, and switches the owner to pause on a pause request or a
 * gamepad problem.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    public class IngameGame
    {
        private Ingame _owner;

        public IngameGame(Ingame owner)
        {
            _owner = owner;
        }

        public void Activate(object data)
        {
        }

        public void Deactivate()
        {
        }

        public void Draw()
        {
            _owner.World.Draw();
            _owner.Ghost.Draw();
        }

        public void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            _owner.World.Update(gameTime);
            _owner.Ghost.Update();
            _owner.Game.GameStatistic.Update(gameTime);

            // Check to enter pause state
            if (_owner.CheckToPause())
            {
                // Returning here skips the gamepad check for this frame.
                _owner.Switch("pause", null);
                return;
            }

            // Enter pause state on a gamepad problem
            if (_owner.CheckGamePadProblem())
            {
                _owner.Switch("pause", null);
                return;
            }
        }
    }
}
