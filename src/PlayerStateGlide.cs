/*
 * Implements the glide state of the player's state machine. Activate turns on the enemy fight,
 * grind, transport and water interactions and pushes gravity off; Deactivate turns the same four
 * off, pops the gravity setting and records the state's elapsed milliseconds. Each Update resets
 * vertical acceleration to the glide rate. Once on the ground or an elevator it then leaves for
 * jump, walk, brake or idle; in the air it steers sideways until the glide input is released.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    public class PlayerStateGlide : PlayerBaseState
    {
        public PlayerStateGlide(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2) : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);
            Interaction.ActivateAbility(Interactions.EnemyFight);
            Interaction.ActivateAbility(Interactions.Grind);
            Interaction.ActivateAbility(Interactions.Transport);
            Interaction.ActivateAbility(Interactions.Water);
            // Must stay paired with PopUseGravity in Deactivate so the gravity stack is balanced.
            PushUseGravity(false);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.DeactivateAbility(Interactions.EnemyFight);
            Interaction.DeactivateAbility(Interactions.Grind);
            Interaction.DeactivateAbility(Interactions.Transport);
            Interaction.DeactivateAbility(Interactions.Water);
            PopUseGravity();
            Statistic.Player.GlidePeriod.Submit(StateHandler.ElapsedMilliseconds);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Y is replaced, not added to, every frame: with a GlideSpeed of 100 and a 1/60 s
            // frame it becomes about 1.67, whatever Y was before.
            Acceleration = new Vector2(Acceleration.X, Balancing.GlideSpeed * gameTime.ElapsedGameSeconds());

            if (HasElevator || CollisionResult.Bottom)
            {
                // are we near the ground and shall jump?
                if (Input.GetClickedMilliseconds("jump") < Balancing.PreJumpDuration)
                {
                    SwitchToJump(gameTime);
                    return;
                }

                // check walking
                if (CheckToWalk(gameTime))
                {
                    return;
                }

                // Leftover horizontal acceleration on landing leads to brake; none leads straight
                // to idle.
                if (!Acceleration.X.IsZero())
                {
                    StateHandler.Switch("brake");
                }
                else
                {
                    StateHandler.Switch("idle");
                }
            }
            else
            {
                if (!Input.GetPressed("glide"))
                {
                    JumpfallDataCache.JumpFallBalancing(false);
                    StateHandler.Switch("jumpfall");
                    return;
                }

                // right key pressed?
                if (Input.GetPressed("right"))
                {
                    // Holding both directions adds and subtracts the same amount, leaving X
                    // unchanged before braking.
                    Acceleration += new Vector2(Balancing.GlideAcceleration * gameTime.ElapsedGameSeconds(), 0.0f);
                }
                // left key pressed?
                if (Input.GetPressed("left"))
                {
                    Acceleration -= new Vector2(Balancing.GlideAcceleration * gameTime.ElapsedGameSeconds(), 0.0f);
                }

                SimulateBrake(gameTime, false, Balancing.GlideDeceleration, Balancing.GlideMaxAcceleration);
            }
        }
    }
}
