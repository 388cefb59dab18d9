/*
 * Controls the player while sliding down a wall: gravity is pushed off and replaced by slower
 * wallslide gravity, while horizontal acceleration keeps pressing toward the facing wall. A jump
 * press without down starts a wall jump; letting go of the wall, pushing hard away, or losing a
 * slideable wall contact after a short grace period switches to fall with a window for a late wall
 * jump. Touching ground leads to walk or idle.
 */
using System;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Graphics;

namespace Game
{
    public class PlayerStateWallslide : PlayerBaseState
    {
        public PlayerStateWallslide(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            Acceleration = Vector2.Zero;
            Movement = Vector2.Zero;
            // Gravity is pushed off here and popped in Deactivate, so the two must stay paired.
            PushUseGravity(false);
            Interaction.DeactivateAbility(PlayerAbility.CanWallJump);
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Acceleration = Vector2.Zero;
            PopUseGravity();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Acceleration += new Vector2(0.0f, Balancing.WallslideGravity * gameTime.ElapsedGameSeconds());

            // Facing is read from the horizontal flip bit: flipped means -1, otherwise 1.
            int dir = (Owner.Flipping & SpriteFlipping.Horizontally) != 0 ? -1 : 1;
            Acceleration = new Vector2(dir, Acceleration.Y);

            if (!Input.GetPressed("down") && Input.GetClicked("jump"))
            {
                // The wall-jump direction uses an exact comparison with
                // SpriteFlipping.Horizontally, giving 1 for that value and -1 otherwise.
                PerformWalljump(gameTime, Owner.Flipping == SpriteFlipping.Horizontally ? 1 : -1);
                return;
            }

            bool slide = true;
            // For the first 60 ms no wall contact is required; after that at least one collision
            // must support wallslide and a left or right collision must be present.
            if(Owner.StateHandler.ElapsedMilliseconds > 60)
            {
                bool wallslide = false;
                for (int i = 0; i < CollisionResult.Count && !wallslide; ++i)
                    wallslide = CollisionResult[i].SupportWallslide;

                slide = slide && wallslide && (CollisionResult.Left || CollisionResult.Right);
            }
 
            // Release needs the stick past 0.9 in the direction away from the wall, e.g. steer
            // -0.95 with dir 1 clamps to 0.05 > 0 and has sign -1, so the player lets go.
            bool release = MathHelper.Clamp(Math.Abs(Input.GetValue("steer_x")) - 0.9f, 0.0f, 1.0f) > 0.0f && Input.GetValue("steer_x").Sign() != dir;

            if (release || !slide)
            {
                // Arms the fall cache with its 140 ms window for a wall jump away from this wall
                // before switching to fall.
                FallDataCache.WallslideBalancing(-dir);
                StateHandler.Switch("fall", null);
                return;
            }

            // On the ground the slide ends in walk when that check succeeds, otherwise idle.
            if (HasElevator || CollisionResult.Bottom)
            {
                if (CheckToWalk(gameTime))
                    return;

                StateHandler.Switch("idle");
            }
        }
    }
}
