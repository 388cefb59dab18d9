/*
 * Controls the player while in water: it finds the water object in this frame's interaction
 * results and uses its bounds to decide when the player can jump out, falls out, or is held at the
 * surface. Each frame then applies swim gravity, an upward stroke on jump, horizontal steering and
 * braking, with collisions cancelling acceleration on the blocked axis. Entry scales the
 * acceleration handed over in the swim data cache and disables wall abilities; exit clears
 * vertical acceleration and the swimming ability.
 */
using System;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Graphics;

namespace Game
{
    public class PlayerStateSwim : PlayerBaseState
    {
        /// <summary>
        /// Passes the acceleration the player had when entering water; Reset sets it back to zero.
        /// </summary>
        public class ActivateData
        {
            public Vector2 StartingAcceleration;

            public ActivateData()
            {
            }

            public void Reset()
            {
                StartingAcceleration = Vector2.Zero;
            }
        }

        /// <summary>
        /// UID of one particular water object whose bottom edge lets the player fall out of it.
        /// </summary>
        private readonly HashString _waterObjUid = "7cf67ca8-b4c3-42eb-86ec-4e645f883652";

        public PlayerStateSwim(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            Interaction.DeactivateAbility(PlayerAbility.Wallslide);
            Interaction.DeactivateAbility(PlayerAbility.CanWallJump);
            Interaction.DeactivateAbility(PlayerAbility.ActivityDetection);
            // Only a tenth of the incoming acceleration is kept, e.g. (0, 400) becomes (0, 40), to
            // damp the plunge.
            Acceleration = Owner.SwimDataCache.StartingAcceleration * 0.1f;
        }

        public override void Deactivate()
        {
            base.Deactivate();
            Acceleration = new Vector2(Acceleration.X, 0.0f);
            Interaction.DeactivateAbility(PlayerAbility.Swimming);
        }

        /// <summary>
        /// Returns the first interaction partner that has a Swimming property, or null when there
        /// is none.
        /// </summary>
        private InteractionObject FindSwimInteractionPartner()
        {
            for (int i = 0; i < InteractionResult.Count; ++i)
            {
                InteractionObject other = InteractionResult[i];
                InteractionProperty prop = other.GetProperty(PlayerAbility.Swimming);
                if (prop != null)
                    return other;
            }
            return null;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            float dt = gameTime.ElapsedGameSeconds();
            InteractionObject waterObj = FindSwimInteractionPartner();
            if (waterObj != null)
            {
                // Jumping out is allowed while the player's centre is less than 16 units below the
                // water top, e.g. top 200 and centre 210 gives 194 < 200 so a jump works, but
                // centre 220 gives 204 and does not.
                if (Interaction.Bounds.Center.Y - 16.0f < waterObj.Bounds.Top && Input.GetClicked("jump"))
                {
                    JumpDataCache.JumpBalancing(false);
                    SwitchState("jump", JumpDataCache);
                    return;
                }

                if (waterObj.Owner.UID == _waterObjUid)
                {
                    // Falling out the bottom happens only for the water object with the fixed UID
                    // above.
                    if (Interaction.Bounds.Center.Y > waterObj.Bounds.Bottom)
                    {
                        FallDataCache.Reset();
                        SwitchState("fall", FallDataCache);
                        return;
                    }
                }

                // Above the surface, downward acceleration is at least one frame of swim gravity,
                // pulling the player back in.
                if(Interaction.Bounds.Center.Y < waterObj.Bounds.Top)
                {
                    Vector2 a = Acceleration;
                    a.Y = Math.Max(a.Y, Balancing.SwimGravity * dt);
                    Acceleration = a;
                }
            }

            if (CollisionResult.Top || CollisionResult.Bottom)
                Acceleration = new Vector2(Acceleration.X, 0.0f);

            if (CollisionResult.Left || CollisionResult.Right)
                Acceleration = new Vector2(0.0f, Acceleration.Y);

            Acceleration += new Vector2(0.0f, Balancing.SwimGravity * dt);

            // Reached only when the surface jump above did not fire; each press gives an upward
            // stroke of SwimForce scaled by frame time plus a sound.
            if (Input.GetClicked("jump"))
            {
                Acceleration -= new Vector2(0.0f, Balancing.SwimForce * dt);
                World.Sounds.Play("player_swim");
            }

            if (Input.GetPressed("right"))
                Acceleration += new Vector2(Balancing.SwimAcceleration * dt, 0.0f);

            if (Input.GetPressed("left"))
                Acceleration -= new Vector2(Balancing.SwimAcceleration * dt, 0.0f);

            // Applies water deceleration and the horizontal swim limit after steering.
            SimulateBrake(gameTime, false, Balancing.SwimDeceleration, Balancing.SwimMaxAcceleration);
        }
    }
}
