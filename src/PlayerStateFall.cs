/*
 * Controls the player while airborne: each frame applies clamped gravity, then checks in priority
 * order for a wall, a late jump press, landing and gliding before applying air steering and
 * braking. The fall data cache decides whether an early jump press becomes a normal jump or a wall
 * jump. Wall, glide and air abilities are enabled on entry and disabled on exit, when vertical
 * acceleration and the cache are also reset.
 */
using System;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Graphics;

namespace Game
{
    public partial class PlayerStateFall : PlayerBaseState
    {
        public PlayerStateFall(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            Interaction.ActivateAbility(PlayerAbility.Wallslide);
            Interaction.ActivateAbility(PlayerAbility.Gliding);
            Interaction.ActivateAbility(PlayerAbility.CanWallJump);
            Interaction.ActivateAbility(PlayerAbility.ActivityDetection);
            Interaction.ActivateAbility(PlayerAbility.Swimming);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.DeactivateAbility(PlayerAbility.Wallslide);
            Interaction.DeactivateAbility(PlayerAbility.Gliding);
            Interaction.DeactivateAbility(PlayerAbility.CanWallJump);
            Interaction.DeactivateAbility(PlayerAbility.ActivityDetection);
            Interaction.DeactivateAbility(PlayerAbility.Swimming);
            // Only vertical acceleration is cleared, so horizontal momentum carries into the next
            // state.
            Acceleration = new Vector2(Acceleration.X, 0.0f);
            FallDataCache.Reset();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Gravity is scaled by elapsed seconds, e.g. at 60 frames per second one sixtieth of
            // FallGravity is added, and the result is capped at FallMaxVerticalAcceleration.
            Acceleration += new Vector2(0.0f, Balancing.FallGravity * gameTime.ElapsedGameSeconds());
            Acceleration = new Vector2(Acceleration.X, Math.Min(Acceleration.Y, Balancing.FallMaxVerticalAcceleration));

            if (CheckToWall(gameTime))
                return;

            // A jump pressed within PostJumpDuration milliseconds of entering the fall is still
            // honoured.
            if (StateHandler.ElapsedMilliseconds < FallDataCache.PostJumpDuration && Input.GetClicked("jump"))
            {
                if (FallDataCache.PerformWalljump)
                {
                    // A wall jump needs the stick pushed past 0.3 either way; otherwise the press
                    // is used up with no jump this frame.
                    if (Math.Abs(Input.GetValue("steer_x")) > 0.3f)
                        PerformWalljump(gameTime, FallDataCache.WalljumpDirection);
                    return;
                }

                SwitchToJump(gameTime);
                return;
            }

            if (HasElevator || CollisionResult.Bottom)
            {
                if (CheckToTumble(gameTime))
                    return;

                // A jump clicked less than PreJumpDuration milliseconds before landing turns into
                // a jump on touchdown.
                if (Input.GetClickedMilliseconds("jump") < Balancing.PreJumpDuration)
                {
                    SwitchToJump(gameTime);
                    return;
                }

                if (CheckToWalk(gameTime))
                    return;

                // Landing with leftover horizontal acceleration brakes; landing with none goes
                // idle.
                if (!Acceleration.X.IsZero())
                {
                    SwitchState("brake", null);
                    return;
                }

                StateHandler.Switch("idle");
                return;
            }

            if (CheckToGlide(gameTime))
                return;

            // Air steering adds or removes FallAcceleration per second, after which SimulateBrake
            // applies air deceleration and the horizontal limit.
            if (Input.GetPressed("right"))
                Acceleration += new Vector2(Balancing.FallAcceleration * gameTime.ElapsedGameSeconds(), 0.0f);

            if (Input.GetPressed("left"))
                Acceleration -= new Vector2(Balancing.FallAcceleration * gameTime.ElapsedGameSeconds(), 0.0f);

            SimulateBrake(gameTime, false, Balancing.FallDeceleration, Balancing.FallMaxAcceleration);
        }
    }
}
