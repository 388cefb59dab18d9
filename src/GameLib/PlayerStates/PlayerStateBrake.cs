/*
 * Player brake state: entering it turns on the brake interaction ability and clears vertical
 * acceleration, and leaving it turns that ability off. Each update decelerates horizontally
 * through SimulateBrake. When SimulateBrake returns false, the state clears horizontal
 * acceleration and switches to idle; otherwise falling, then jumping, then walking are checked in
 * that order.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game {
    /// <summary>
    ///  This is the player brake state class implementation
    /// </summary>
    public class PlayerStateBrake : PlayerBaseState {
        /// <summary>
        ///  Object initialization
        /// </summary>
        public PlayerStateBrake(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2) : base(owner, name, def1, def2) {
        }

        /// <summary>
        ///  Activate brake state
        /// </summary>
        public override void Activate(object data) {
            base.Activate(data);

            Interaction.ActivateAbility((ulong)PlayerInteractionResult.InteractionFlagsEnum.Brake);

            // Vertical acceleration is zeroed on entry while the horizontal part is kept, so the
            // brake acts on the existing horizontal speed.
            Acceleration = new Vector2(Acceleration.X, 0);
        }

        /// <summary>
        ///  Deactivate brake state
        /// </summary>
        public override void Deactivate() {
            base.Deactivate();

            Interaction.DeactivateAbility((ulong)PlayerInteractionResult.InteractionFlagsEnum.Brake);
        }

        /// <summary>
        ///  Update state
        /// </summary>
        public override void Update(GameTime gameTime) {
            base.Update(gameTime);

            // brake simulation
            if (SimulateBrake(gameTime, true, Balancing.BrakeDeceleration, float.PositiveInfinity) == false) {
                Acceleration = new Vector2(0.0f, Acceleration.Y);
                SwitchState("idle");
                return;
            }

            // The fall and jump checks return as soon as one succeeds, so at most one of them
            // handles a given update.
            if (CheckToFall(gameTime) == true) {
                return;
            }

            if (CheckToJump(gameTime) == true) {
                return;
            }
          
            // While horizontal acceleration is still nonzero the player stays braking, so walking
            // is only checked once the player has fully stopped.
            if (!Acceleration.X.IsZero() == true) {
                return;
            }

            CheckToWalk(gameTime);
        }

         
    } // PlayerStateBrake
}
