/*
 * Base enemy that takes part in the interaction world and reacts to triggers. Initialize creates
 * the interaction object and the enemy-fight property. Snapshot records position and flipping, and
 * Reset restores them and re-enables the fight and death abilities. Each Update refreshes the
 * interaction bounds and checks for a kill. Die removes those abilities and starts a 2000 ms
 * countdown, after which the object is terminated. Subclasses fill InteractionResult and
 * CollisionResult and may override Die and DispatchEnemyFightInteraction.
 */
using System;
using System.Drawing.Design;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Graphics;
using Protein.ComponentModel;

namespace Game
{
    public class EnemyBase : DrawableGameObject, IInteractableObject, ITriggerableObject
    {
        /// <summary>
        /// Position and flipping captured by Snapshot, then restored by Reset and updated by
        /// Editor_Drag.
        /// </summary>
        private SnapshotData _snapshotData;
        /// <summary>
        /// Milliseconds left before a dead enemy is terminated; zero means no countdown is running.
        /// </summary>
        private float _terminateDurationAfterDeath;

        #region Interactible Object

        [ContentSerializerIgnore]
        [Browsable(false)]
        public InteractionObject Interaction { get; private set; }
        [Browsable(false)]
        [ContentSerializerIgnore]
        protected CollisionQueryResult<InteractionObject> InteractionResult { get; private set; }
        [ContentSerializerIgnore]
        [Browsable(false)]
        protected EnemyFightInteractionProperty FightInteraction { get; private set; }

        #endregion
        #region Collision

        [ContentSerializerIgnore]
        [Browsable(false)]
        protected CollisionQueryResult<CollisionObject> CollisionResult { get; private set; }

        #endregion

        [Browsable(false)]
        [ContentSerializerIgnore]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                TriggerableGameObjectAdapter triggerableAdapter = new TriggerableGameObjectAdapter(this);
                // Reports the adapter's actions plus ActionButtonA, which OnTrigger handles itself
                // as a kill.
                return triggerableAdapter.SupportedTriggerActions | TriggerAction.ActionButtonA;
            }
        }

        public EnemyBase()
        {
            // Only the collision result is created here. The interaction objects need World.Map,
            // so they are created in Initialize.
            CollisionResult = new CollisionQueryResult<CollisionObject>();
        }

        public override void Initialize()
        {
            base.Initialize();

            Interaction = new InteractionObject(this, World.Map.Interaction);
            InteractionResult = new CollisionQueryResult<InteractionObject>();

            // The fight property routes incoming enemy-fight calls to
            // DispatchEnemyFightInteraction, which a subclass can override.
            FightInteraction = new EnemyFightInteractionProperty(
                Interaction,
                new EnemyFightInteractionProperty.Delegate(DispatchEnemyFightInteraction));
        }

        /// <summary>
        /// Undoes a death. It restores the snapshot, re-enables the abilities that Die removed and
        /// clears the countdown, so a killed enemy is back to its captured state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            CollisionResult.Clear();
            InteractionResult.Clear();

            Position = _snapshotData.Position;
            Flipping = _snapshotData.Flipping;

            FightInteraction.Activate();
            Interaction.ActivateAbility((ulong)InteractionAbility.PlayerFight); // Enable FightInteraction (dying) for player
            Interaction.ActivateAbility((ulong)InteractionAbility.Death); // Enable the enemy to be killed

            // The sprite must be at the restored position before UpdateRectangles, because the
            // interaction bounds are taken from the sprite.
            Sprite.Position = TransformedPosition;
            UpdateRectangles();

            Interaction.Enabled = true;
            _terminateDurationAfterDeath = 0;
        }

        public override void Snapshot()
        {
            base.Snapshot();
            _snapshotData.Position = Position;
            _snapshotData.Flipping = Flipping;
        }

        public override void Activate()
        {
            base.Activate();
            Interaction.Enabled = true;
        }

        /// <summary>
        /// A dead enemy has already lost the Death ability, so deactivating it terminates it at
        /// once instead of waiting for the countdown.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;

            // Object has been put off from interaction world.
            if (!Interaction.HasAbility((ulong)InteractionAbility.Death))
                Terminated = true;
        }

        public virtual bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            // ActionButtonA kills the enemy, but only while active. Every other action, and
            // ButtonA while inactive, goes to the generic adapter.
            if (args.Action == TriggerAction.ActionButtonA && Active)
            {
                Die();
                return true;
            }
            else
            {
                TriggerableGameObjectAdapter triggerableAdapter = new TriggerableGameObjectAdapter(this);
                return triggerableAdapter.OnTrigger(sender, args);
            }
        }

        /// <summary>
        /// The death check reads InteractionResult as left by the most recent query, so a kill is
        /// detected from the previous intersection pass.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            UpdateRectangles();
            HandleDeathInteraction();

            // Terminate this object had been killed already
            if (!Interaction.HasAbility((ulong)InteractionAbility.Death) && _terminateDurationAfterDeath > 0)
            {
                // Clamped at zero so the equality test below fires exactly once. For example, with
                // 10 ms left and a 16 ms frame the result is 0, not -6.
                _terminateDurationAfterDeath = Math.Max(0, _terminateDurationAfterDeath - gameTime.ElapsedGameMilliseconds());

                if (_terminateDurationAfterDeath == 0)
                    Terminated = true;
            }
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);
        }

        public override void Editor_Drag(Vector2 position)
        {
            base.Editor_Drag(position);
            _snapshotData.Position = Position;
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            UpdateRectangles();
        }

        private void UpdateRectangles()
        {
            // Interaction bounds follow the animator's interaction rectangle under the current
            // rotation and flipping, so they must be refreshed after any move or flip.
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
        }

        /// <summary>
        /// Handle intersection with player's fight interaction.
        /// </summary>
        /// <returns>True if there is a fight interaction. False if not.</returns>
        protected bool HandlePlayerFightInteraction()
        {
            // Nothing is sent once the enemy has lost PlayerFight, for example after Die.
            if (!Interaction.HasAbility((ulong)InteractionAbility.PlayerFight))
                return false;

            bool result = false;

            // Every intersected object that has a PlayerFight property is notified, and each
            // receives this enemy's last collision movement. The result is true if at least one
            // was notified.
            for (int i = 0; i < InteractionResult.Count; i++)
            {
                var target = InteractionResult[i];
                var property = target.GetProperty((ulong)InteractionAbility.PlayerFight);

                if (property != null)
                {
                    PlayerFightInteractionProperty typeProperty = (PlayerFightInteractionProperty)property;
                    PlayerFightInteractionProperty.Context context;
                    {
                        context.PartnerMovement = CollisionResult.Movement;
                    }

                    typeProperty.Execute(Interaction, ref context);
                    result = true;
                }
            }

            return result;
        }

        #region Properties/methods to implement

        protected virtual void DispatchEnemyFightInteraction(InteractionObject sender, ref EnemyFightInteractionProperty.Context context)
        {
            // By default, any enemy-fight interaction kills the enemy.
            Die();
        }

        protected bool HandleDeathInteraction()
        {
            // Counts as a kill only when CheckDeath reports a death and the context says
            // KillEnemy. Any other outcome leaves the enemy alive and returns false.
            DeathInteractionProperty.Context deathContext = DeathInteractionProperty.Context.Empty;
            if (DeathInteractionProperty.CheckDeath(Interaction, InteractionResult, ref deathContext))
            {
                if (deathContext.KillEnemy)
                {
                    Die();
                    return true;
                }
            }

            return false;
        }

        protected virtual void Die()
        {
            // World checkpoints objects on terminating states.
            // Mark object for beeing saved on a checkpoint.
            World.CheckpointedHandler.Add(this);

            // The fight property and both abilities are switched off, so the enemy can neither
            // fight nor be killed again while its countdown runs.
            FightInteraction.Deactivate();
            Interaction.DeactivateAbility((ulong)InteractionAbility.PlayerFight); // Remove FightInteraction (dying) for player,
            Interaction.DeactivateAbility((ulong)InteractionAbility.Death); // and couldn't be killed anymore

            // Starts the countdown that Update drains. Reset clears it again.
            _terminateDurationAfterDeath = 2000; // terminate object after 2 seconds.
        }

        #endregion

        private struct SnapshotData
        {
            public Vector2 Position;
            public SpriteFlipping Flipping;
        }
    }
}
