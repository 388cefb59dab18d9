using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    /// <summary>
    /// The player is thrown upwards by a trampoline or off an enemy's head and steers like in a jump until it falls again.
    /// The activate data is the force (a float); without it the balancing's bounce force is used.
    /// </summary>
    public class PlayerStateBounce : PlayerBaseState
    {
        public PlayerStateBounce(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            // Only a boxed float is used as the force. An int or double falls back to BounceForce.
            float force = data is float ? (float)data : Balancing.BounceForce;
            // Fills the jump values that Update uses for gravity and steering.
            JumpDataCache.JumpBalancing();
            Acceleration = new Vector2(Acceleration.X, -force);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float dt = gameTime.ElapsedGameSeconds();
            Acceleration += new Vector2(0.0f, JumpDataCache.JumpGravity * dt);

            if (CollisionResult.Top)
                Acceleration = new Vector2(Acceleration.X, 0.0f);

            // The wall check comes before the apex check, so a wall touch during the rise wins.
            if (CheckToWall(gameTime))
                return;

            // When the upward speed is spent, the bounce ends.
            if (Acceleration.Y >= 0.0f)
            {
                JumpfallDataCache.JumpFallBalancing(true);
                SwitchState("jumpfall", null);
                return;
            }

            if (Input.GetPressed("right"))
                Acceleration += new Vector2(JumpDataCache.JumpAcceleration * dt, 0.0f);

            if (Input.GetPressed("left"))
                Acceleration -= new Vector2(JumpDataCache.JumpAcceleration * dt, 0.0f);

            SimulateBrake(gameTime, false, JumpDataCache.JumpDeceleration, JumpDataCache.JumpMaxAcceleration);
        }
    }
}
