/*
 * Shared hit logic for player shots. It wraps an InteractionObject on the owner's map interaction
 * layer and gives it the Hit ability. On each Update it collects overlapping partners and runs the
 * Hit property of every partner that has one. Terminated is set after any such hit, or when player
 * contact arrives once more than 3000 ms of update time have built up. The constructor reads
 * owner.World.Map, so the owner must already be in a world.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Events;
using Protein.ComponentModel;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

namespace Game
{
    public class PlayerShotInteractionHelper
    {
        public PlayerShotInteractionHelper(GameObject owner)
        {
            this.Interaction = new InteractionObject(owner, owner.World.Map.Interaction);
            this.Interaction.ActivateAbility(InteractionAbility.Hit);
            // Player contact is routed to DispatchPlayerContact.
            _playerContactInteraction = new PlayerContactInteractionProperty(this.Interaction, DispatchPlayerContact);
            this.InteractionResult = new CollisionQueryResult<InteractionObject>();
        }

        private PlayerContactInteractionProperty _playerContactInteraction;

        [Browsable(false), ContentSerializerIgnore]
        public InteractionObject Interaction { get; private set; }
        public bool Terminated { get; private set; }

        private float _milliseconds;

        /// <summary>
        /// Reused every frame; Intersect fills it and HandleEnemyFight reads it.
        /// </summary>
        CollisionQueryResult<InteractionObject> InteractionResult;

        public void Reset()
        {
            _milliseconds = 0;
            this.Terminated = false;
            InteractionResult.Clear();
        }

        public void Activate()
        {
            this.Interaction.Enabled = true;
        }

        public void Deactivate()
        {
            this.Interaction.Enabled = false;
        }

        public void Update(GameTime gameTime)
        {
            // Must come before HandleEnemyFight, which reads the partners this call collects.
            Interaction.Owner.World.InteractionHandler.Intersect(Interaction, InteractionResult);

            if (HandleEnemyFight())
                this.Terminated = true;

            // The time is added after hit handling, so the first frame still runs with a timer of
            // 0.
            _milliseconds += gameTime.ElapsedGameMilliseconds();
        }

        private bool HandleEnemyFight()
        {
            // Without the Hit ability, no partners are checked.
            if (!Interaction.HasAbility(InteractionAbility.Hit)) return false;

            bool hasHit = false;

            for (int i = 0; i < InteractionResult.Count; i++)
            {
                var partner = InteractionResult[i];

                var enemyFight = partner.GetProperty(InteractionAbility.Hit);
                // Only partners with a Hit property count, and every one found this frame is
                // executed, not just the first.
                if (enemyFight != null)
                {
                    hasHit = true;
                    EnemyFightInteractionProperty.Context context;
                    // The shot passes zero partner movement, so the fight property gets no push
                    // from it.
                    context.PartnerMovement = Vector2.Zero;

                    // This cast assumes that every Hit property is an
                    // EnemyFightInteractionProperty.
                    EnemyFightInteractionProperty fight = (EnemyFightInteractionProperty)enemyFight;
                    fight.Execute(Interaction, ref context);
                }
            }

            return hasHit;
        }

        void DispatchPlayerContact(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            // Player contact ends the shot only after more than 3000 ms. At 2999 ms it survives,
            // so contact just after firing is ignored.
            if (_milliseconds > 3000) this.Terminated = true;
        }
    }
}
