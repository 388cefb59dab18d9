using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    /// <summary>
    /// The player stands still and waits for a jump, a walk or the ground to vanish.
    /// </summary>
    public class PlayerStateIdle : PlayerBaseState
    {
        public PlayerStateIdle(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            // Standing players ride elevators as walking ones do.
            Interaction.ActivateAbility(Interactions.Transport);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            // Paired with the activation in Activate, so riding elevators only lasts while idle.
            Interaction.DeactivateAbility(Interactions.Transport);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Jump is checked before fall, and fall before walk; a true result ends this update,
            // so only one transition happens per tick.
            if (CheckToJump(gameTime))
                return;

            if (CheckToFall(gameTime))
                return;

            CheckToWalk(gameTime);
        }
    }
}
