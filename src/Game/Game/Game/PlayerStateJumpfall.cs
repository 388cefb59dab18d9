/*
 * Runs the player's airborne phase after a jump. Each update adds jump gravity to vertical
 * acceleration, caps it with FallMaxVerticalAcceleration, then tries the exits in a fixed order:
 * wall, landing (tumble, buffered jump, walk, brake or idle), double jump, then glide. If none
 * applies, it steers left or right and brakes using the jump values. Activate and Deactivate
 * switch the same five abilities on and off, and Deactivate also sets the vertical acceleration
 * the next state starts with. ActivateData holds whether a double jump is still allowed, gated by
 * the balancing switch.
 */
using System;
using System.Linq;
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    public class PlayerStateJumpfall : PlayerBaseState
    {
        /// <summary>
        /// Set only when Update leaves for the double jump; Activate clears it and Deactivate reads
        /// it.
        /// </summary>
        private bool _doubleJump = false;

        public PlayerStateJumpfall(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        /// <summary>
        /// Holds the double-jump flag. Reset re-allows the double jump, subject to the balancing
        /// switch.
        /// </summary>
        public class ActivateData
        {
            private PlayerBalancing _balancing;

            public bool DoubleJumpEnabled;

            public ActivateData(PlayerBalancing balancing)
            {
                _balancing = balancing;
            }

            public void Reset()
            {
                JumpFallBalancing(true);
            }

            public void JumpFallBalancing(bool doubleJumpEnabled)
            {
                // Balancing wins: if PlayerBalancing.DoubleJumpEnabled is false the flag is false
                // whatever is passed; otherwise the argument is kept.
                DoubleJumpEnabled = _balancing.DoubleJumpEnabled ? doubleJumpEnabled : false;
            }
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            _doubleJump = false;

            // These must stay paired with the five DeactivateAbility calls below. An ability added
            // here but not removed there stays active after leaving this state.
            Interaction.ActivateAbility(PlayerAbility.BounceOnEnemy);
            Interaction.ActivateAbility(PlayerAbility.PowerJump);
            Interaction.ActivateAbility(PlayerAbility.DirectionalJump);

            Interaction.ActivateAbility(PlayerAbility.Walljump);
            Interaction.ActivateAbility(PlayerAbility.Swim);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Interaction.DeactivateAbility(PlayerAbility.PowerJump);
            Interaction.DeactivateAbility(PlayerAbility.BounceOnEnemy);
            Interaction.DeactivateAbility(PlayerAbility.DirectionalJump);

            Interaction.DeactivateAbility(PlayerAbility.Walljump);
            Interaction.DeactivateAbility(PlayerAbility.Swim);

            // A double jump starts at -DoubleJumpForce, which is upward because positive Y points
            // down. Any other exit zeroes vertical acceleration so the next state does not inherit
            // the fall speed.
            if (_doubleJump)
            {
                Acceleration = new Vector2(Acceleration.X, -Balancing.DoubleJumpForce);
            }
            else
            {
                Acceleration = new Vector2(Acceleration.X, 0.0f);
            }
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Gravity scales with elapsed seconds: with a JumpGravity of 1400 at 60 fps, Y grows
            // by about 23.3 per frame until the Min caps it.
            Acceleration = Acceleration + new Vector2(0, JumpDataCache.JumpGravity * gameTime.ElapsedGameSeconds());
            Acceleration = new Vector2(Acceleration.X, Math.Min(Acceleration.Y, Balancing.FallMaxVerticalAcceleration));

            // Wall contact is checked before landing, so touching a wall wins over touching the
            // ground in the same frame.
            if (CheckToWall(gameTime))
                return;

            if (HasElevator || CollisionResult.Bottom)
            {
                if (CheckToTumble(gameTime))
                    return;

                // Buffered jump: the button must still be held and have been pressed less than
                // PreJumpDuration milliseconds ago.
                if (Input.GetPressed("jump") && Input.GetClickedMilliseconds("jump") < Balancing.PreJumpDuration)
                {
                    SwitchToJump(gameTime);
                    return;
                }

                if (CheckToWalk(gameTime))
                    return;

                // Any leftover horizontal acceleration means the player landed while moving, so
                // brake handles the slowdown; otherwise the state becomes idle.
                if (!Acceleration.X.IsZero())
                {
                    StateHandler.Switch("brake");
                }
                else
                {
                    StateHandler.Switch("idle");
                }

                return;
            }

            // Do the following check before Glide to be able to DoubleJump whilst gliding.

            if (Commandline.GetBool("-OldJump", false) == false)
            {
                // Checked before gliding so a double jump can start while gliding. Both the
                // balancing switch and the per-activation flag must allow it, and the -OldJump
                // command-line switch turns it off.
                if (Balancing.DoubleJumpEnabled && JumpfallDataCache.DoubleJumpEnabled)
                {
                    if (Input.GetClicked("jump"))
                    {
                        // Recorded before switching so that Deactivate gives the double jump its
                        // upward start.
                        _doubleJump = true;
                        JumpDataCache.DoubleJumpBalancing();
                        SwitchState("doublejump", null);
                        return;
                    }
                }
            }

            if (CheckToGlide(gameTime))
                return;

            if (Input.GetPressed("right"))
            {
                // Holding both left and right cancels out, since both branches run.
                Acceleration = Acceleration + new Vector2(JumpDataCache.JumpAcceleration * gameTime.ElapsedGameSeconds(), 0.0f);
            }

            if (Input.GetPressed("left"))
            {
                Acceleration = Acceleration - new Vector2(JumpDataCache.JumpAcceleration * gameTime.ElapsedGameSeconds(), 0.0f);
            }

            // Steering is added first; SimulateBrake then receives the jump deceleration and cap
            // to limit the result.
            SimulateBrake(gameTime, false, JumpDataCache.JumpDeceleration, JumpDataCache.JumpMaxAcceleration);
        }        
    }
}
