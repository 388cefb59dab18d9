/*
 * Makes the player drop straight down, with fall speed growing up to a cap, and on landing on the
 * ground or an elevator hits the ground-pound objects around it, then goes idle. Activate and
 * Deactivate switch the ground-pound ability on and off for the whole state.
 */
using System;
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    /// <summary>
    /// The player drops straight down and, on landing, hits every object with a ground-pound property inside the
    /// balancing's ground-pound rectangle.
    /// </summary>
    public class PlayerStateGroundPound : PlayerBaseState
    {
        /// <summary>
        /// Reused for every pound so a landing allocates no new query list; each Intersect refills
        /// it.
        /// </summary>
        private readonly CollisionQueryResult<InteractionObject> _poundResult = new CollisionQueryResult<InteractionObject>();

        public PlayerStateGroundPound(Player owner, string name, PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }

        public override void Activate(object data)
        {
            base.Activate(data);

            Acceleration = Vector2.Zero;
            Interaction.ActivateAbility(InteractionAbility.PlayerGroundPound);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Interaction.DeactivateAbility(InteractionAbility.PlayerGroundPound);
            // Keeps the sideways speed but drops the fall speed, so the next state does not start
            // with the pound's downward push.
            Acceleration = new Vector2(Acceleration.X, 0.0f);
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            float y = Acceleration.Y + Balancing.GroundPoundGravity * gameTime.ElapsedGameSeconds();
            // Sideways speed is zeroed every frame. Example: Y 100 plus 50 from gravity against a
            // cap of 120 gives 120.
            Acceleration = new Vector2(0.0f, Math.Min(y, Balancing.GroundPoundMaxVerticalAcceleration));

            if (HasElevator || CollisionResult.Bottom)
            {
                // Pounds before idle takes over, while Position is still the landing spot.
                Pound();
                SwitchState("idle", null);
            }
        }

        private void Pound()
        {
            RectangleF area = Balancing.GroundPoundRectangle;
            area.Offset(Position);

            RectangleF bounds = Interaction.Bounds;
            // The rectangle replaces the bounds only for this query; restoring them keeps later
            // checks on the player's real bounds.
            Interaction.Bounds = area;
            World.InteractionHandler.Intersect(Interaction, _poundResult);
            Interaction.Bounds = bounds;

            for (int i = 0; i < _poundResult.Count; ++i)
            {
                var pound = _poundResult[i].GetProperty(InteractionAbility.PlayerGroundPound) as PlayerGroundPoundInteractionProperty;
                if (pound != null)
                {
                    PlayerGroundPoundInteractionProperty.Context context = new PlayerGroundPoundInteractionProperty.Context();
                    pound.Execute(Interaction, ref context);
                }
            }
        }
    }
}
