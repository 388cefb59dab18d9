/*
 * A player state for tumbling: entering it enables the tumble ability and stops horizontal
 * acceleration, and leaving it disables the ability again.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    public class PlayerStateTumble : PlayerBaseState
    {
        public PlayerStateTumble(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);
            this.Interaction.ActivateAbility(PlayerAbilities.TUMBLE);
            // Vertical acceleration is kept and only the horizontal part is zeroed.
            this.Acceleration = new Vector2(0, this.Acceleration.Y);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            this.Interaction.DeactivateAbility(PlayerAbilities.TUMBLE);
        }

        public override void Update(Microsoft.Xna.Framework.GameTime gameTime)
        {
            base.Update(gameTime);

            // A fall can end the tumble at any time. Jump, then walk, then idle are checked only
            // after Balancing.TumbleDuration milliseconds in the state.
            if (this.CheckToFall(gameTime))
            {
                return;
            }
			
            if (this.StateHandler.ElapsedMilliseconds < Balancing.TumbleDuration)
            {
                return;
            }

            if (this.CheckToJump(gameTime))
            {
                return;
            }

            if (this.CheckToWalk(gameTime))
            {
                return;
            }

            this.SwitchState("idle", null);
        }
    }
}
