using System;
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    /// <summary>
    /// Jump, double jump and wall jump: the player leaves with the starting acceleration of its <see cref="ActivateData"/>,
    /// is free of gravity while the jump button is held for the jump duration, steers in the air and turns into
    /// jumpfall at the top of the jump.
    /// </summary>
    public class PlayerStateJump : PlayerBaseState
    {
        /// <summary>
        /// The balancing of the jump that is about to start or running; jumpfall reads it as well.
        /// </summary>
        public class ActivateData
        {
            private PlayerBalancing _balancing;

            public float JumpGravity { get; set; }
            public float JumpAcceleration { get; set; }
            public float JumpDeceleration { get; set; }
            public float JumpMaxAcceleration { get; set; }
            public float JumpDuration { get; set; }

            /// <summary>
            /// Vertical acceleration the jump starts with; the horizontal part is added to the current one.
            /// </summary>
            public Vector2 StartingAcceleration { get; set; }

            /// <summary>
            /// Whether a double jump may follow this jump.
            /// </summary>
            public bool DoubleJumpEnabled { get; set; }

            /// <summary>
            /// A new instance starts out with the ground-jump values, with the double jump allowed.
            /// </summary>
            public ActivateData(PlayerBalancing balancing)
            {
                _balancing = balancing;
                JumpBalancing();
            }

            /// <summary>
            /// A jump off the ground; <paramref name="noDoubleJump"/> forbids the double jump after it.
            /// </summary>
            public void JumpBalancing(bool noDoubleJump = false)
            {
                JumpGravity = _balancing.JumpGravity;
                JumpAcceleration = _balancing.JumpAcceleration;
                JumpDeceleration = _balancing.JumpDeceleration;
                JumpMaxAcceleration = _balancing.JumpMaxAcceleration;
                JumpDuration = _balancing.JumpDuration;
                // The force is negated because negative Y is upward here. Gravity adds positive Y.
                StartingAcceleration = new Vector2(0.0f, -_balancing.JumpForce);
                DoubleJumpEnabled = !noDoubleJump;
            }

            /// <summary>
            /// The second jump in the air; no further one follows.
            /// </summary>
            public void DoubleJumpBalancing()
            {
                JumpGravity = _balancing.DoubleJumpGravity;
                JumpAcceleration = _balancing.DoubleJumpAcceleration;
                JumpDeceleration = _balancing.DoubleJumpDeceleration;
                JumpMaxAcceleration = _balancing.DoubleJumpMaxAcceleration;
                JumpDuration = _balancing.DoubleJumpDuration;
                StartingAcceleration = new Vector2(0.0f, -_balancing.DoubleJumpForce);
                DoubleJumpEnabled = false;
            }

            /// <summary>
            /// Leaving a grind object with the given acceleration.
            /// </summary>
            public void GrindBalancing(Vector2 moveWith)
            {
                JumpBalancing();
                // The ground-jump values are kept, but the starting acceleration is replaced
                // completely by moveWith.
                StartingAcceleration = moveWith;
            }

            /// <summary>
            /// A jump off a moving elevator keeps the elevator's speed.
            /// </summary>
            public void JumpFromTransporterBalancing(Vector2 movement, GameTime gameTime)
            {
                JumpBalancing();
                float dt = gameTime.ElapsedGameSeconds();
                if (dt > 0.0f)
                {
                    // The per-frame elevator movement becomes a per-second value. For example, (3,
                    // 0) over dt 0.016 adds (187.5, 0). This is skipped at dt 0 to avoid dividing
                    // by zero.
                    StartingAcceleration += movement / dt;
                }
            }
        }

        public PlayerStateJump(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            // Without an ActivateData argument, the cached jump data is used. Update always reads
            // JumpDataCache, so any other instance only sets the starting acceleration.
            ActivateData d = data as ActivateData ?? JumpDataCache;
            // Horizontal speed is kept and added to, while vertical speed is replaced.
            Acceleration = new Vector2(Acceleration.X + d.StartingAcceleration.X, d.StartingAcceleration.Y);
            Statistic.Player.JumpCount += 1;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float dt = gameTime.ElapsedGameSeconds();
            // JumpDuration is compared to the elapsed milliseconds. Gravity is suspended only
            // while jump is held within that time; releasing early or running past it brings
            // gravity back every tick.
            bool holding = Input.GetPressed("jump") && StateHandler.ElapsedMilliseconds < JumpDataCache.JumpDuration;
            if (!holding)
            {
                Acceleration += new Vector2(0.0f, JumpDataCache.JumpGravity * dt);
            }

            // bumped the head
            if (CollisionResult.Top && StateHandler.ElapsedMilliseconds > 0.0f)
            {
                // Zeroing Y makes the Acceleration.Y >= 0 check below switch to jumpfall in this
                // same tick, unless a wall or double-jump switch returns first. The state's first
                // tick, at 0 ms, is excluded.
                Acceleration = new Vector2(Acceleration.X, 0.0f);
            }

            if (CheckToWall(gameTime))
                return;

            // While this class runs as the doublejump state, it may ground pound but never jump
            // again.
            if (IsState("doublejump"))
            {
                // A down click counts only after DoubleJumpMinDurationToGroundPound milliseconds
                // spent in the double jump.
                if (Balancing.GroundPoundEnabled && Input.GetClicked("down") &&
                    StateHandler.ElapsedMilliseconds >= Balancing.DoubleJumpMinDurationToGroundPound)
                {
                    SwitchState("groundpound", null);
                    return;
                }
            }
            else if (Balancing.DoubleJumpEnabled && JumpDataCache.DoubleJumpEnabled && Input.GetClicked("jump"))
            {
                // This overwrites the shared cache, which also clears DoubleJumpEnabled. The same
                // object is passed on, so both the start and the following updates use double-jump
                // values.
                JumpDataCache.DoubleJumpBalancing();
                SwitchState("doublejump", JumpDataCache);
                return;
            }

            if (Acceleration.Y >= 0.0f)
            {
                // At the top of the jump, jumpfall learns whether a double jump is still allowed.
                JumpfallDataCache.JumpFallBalancing(JumpDataCache.DoubleJumpEnabled);
                SwitchState("jumpfall", null);
                return;
            }

            if (Input.GetPressed("right"))
                Acceleration += new Vector2(JumpDataCache.JumpAcceleration * dt, 0.0f);

            if (Input.GetPressed("left"))
                Acceleration -= new Vector2(JumpDataCache.JumpAcceleration * dt, 0.0f);

            // Steering and braking use the current jump's deceleration and cap, so a double jump
            // can feel different from a ground jump.
            SimulateBrake(gameTime, false, JumpDataCache.JumpDeceleration, JumpDataCache.JumpMaxAcceleration);
        }
    }
}
