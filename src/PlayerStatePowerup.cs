/*
 * Freezes the player while a power-up animation plays and returns to idle once it completes. On
 * entry every interaction ability is switched off, with the previous set stored, and gravity is
 * pushed off; on exit gravity is popped and the stored abilities are switched back on.
 */
using System;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Graphics;

namespace Game
{
    public class PlayerStatePowerup : PlayerBaseState
    {
        /// <summary>
        /// Holds the value returned when all abilities are deactivated, handed back to
        /// ActivateAbility on exit.
        /// </summary>
        private UInt64 InteractionAbilitiesBackup;

        public PlayerStatePowerup(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);
            InteractionAbilitiesBackup = Interaction.DeactivateAbility(UInt64.MaxValue);
            PushUseGravity(false);
            Movement = Vector2.Zero;
            Acceleration = Vector2.Zero;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            PopUseGravity();
            Interaction.ActivateAbility(InteractionAbilitiesBackup);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Movement and acceleration are zeroed every frame so the player stays still for the
            // whole animation.
            Movement = Vector2.Zero;
            Acceleration = Vector2.Zero;

            if (AnimationCompleted)
                SwitchState("idle", null);
        }
    }
}
