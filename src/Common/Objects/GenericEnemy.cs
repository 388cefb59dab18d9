/*
 * Configurable enemy driven by a state machine with three states: move, fall and die. In move it
 * either follows its Trail or walks at Velocity, reversing at walls and, optionally, at ledges. It
 * applies gravity and switches to fall when there is no ground below. Each state builds _movement
 * for the frame, clips it through a collision query and adds the result to Position. Die switches
 * to the die state, where the enemy drops with growing acceleration. Flipping is derived from the
 * sign of the last clipped horizontal movement.
 */
using System;
using System.Diagnostics;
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
    [CreatorBrowsable]
    public class GenericEnemy : EnemyBase, TrailWanderer
    {
        /// <summary>
        /// Holds only the walking direction. Position is restored by the base class.
        /// </summary>
        private SnapshotData _snapshotData;
        private bool _moveLeft;
        /// <summary>
        /// Setting this keeps _horizontalTargetDirection in step: -1 for left, 1 for right.
        /// </summary>
        private bool MoveLeft
        {
            get
            {
                return _moveLeft;
            }
            set
            {
                _moveLeft = value;

                if (_moveLeft)
                    _horizontalTargetDirection = -1;
                else
                    _horizontalTargetDirection = 1;
            }
        }

        [Description("Name of SpriteFrame to replay when the object is moving.")]
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public HashString MoveFrameName { get; set; }

        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        [Description("Name of SpriteFrame to replay when the object is dying.")]
        public HashString DieFrameName { get; set; }

        [ContentSerializer(Optional = true)]
        [Description("When true, object will fall down until it detects a collision.")]
        public bool SupportGravity { get; set; }

        /// <summary>
        /// Used only when the Trail is empty. It is multiplied by the frame time in milliseconds.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Velocity in pixels per milliseconds how fast the object moves horizontally when Trail is empty.")]
        public float Velocity { get; set; }

        [ContentSerializer(Optional = true)]
        [Description("Trail on which the object can move.")]
        public Trail Trail { get; set; }

        [ContentSerializer(Optional = true)]
        [Description("Automatically turn when at the next position is no ground.")]
        public bool TurnIfGroundless { get; set; }

        [ContentSerializer(Optional = true)]
        [Description("Stay at the first KeyPoint and wait for TriggerAction.")]
        public bool WaitForTrigger { get; set; }

        [Description("Specifies how to replay the trail.")]
        [ContentSerializer(Optional = true)]
        public TrailMode TrailMode { get; set; }

        /// <summary>
        /// Applied per second: the frame's milliseconds are scaled by 0.001 before use.
        /// </summary>
        private static float Gravity = 9.81f; // more pixels per second

        // Movement on this update cycle.
        private Vector2 _movement = Vector2.Zero;
        /// <summary>
        /// Current walking sign. State_MoveUpdate flips it at ledges and walls.
        /// </summary>
        private float _horizontalTargetDirection = 1; // left/right
        private StateHandler StateHandler = new StateHandler();
        private DieStateContext DieContext = new DieStateContext();
        private FallStateContext FallContext = new FallStateContext();

        public GenericEnemy()
        {
            MoveFrameName = HashString.Empty;
            DieFrameName = HashString.Empty;
            Velocity = 0.1f;
            Trail = new Trail();
            SupportGravity = true;
            TurnIfGroundless = true;
            // Goes through the setter, so the initial direction is -1.
            MoveLeft = true;
            TrailMode = TrailMode.PingPong;
        }

        public ITrail GetTrailInterface()
        {
            return Trail;
        }

        public override void Initialize()
        {
            base.Initialize();

            // Only fall registers a deactivate handler, which restores the EnemyFight ability
            // removed on entering fall.
            StateHandler.Register("move", State_MoveActivate, null, State_MoveUpdate, null);
            StateHandler.Register("die", State_DieActivate, null, State_DieUpdate, null);
            StateHandler.Register("fall", State_FallActivate, State_FallDeactivate, State_FallUpdate, null);
            StateHandler.Switch("move");
        }

        public override void Reset()
        {
            base.Reset();

            MoveLeft = _snapshotData.MoveLeft;
            // With WaitForTrigger set, the trail is started in None mode and stays there until
            // OnTrigger starts it with TrailMode.
            Trail.Play(WaitForTrigger ? TrailMode.None : TrailMode);
            if (!Trail.Empty)
                Position = Trail.First;
            Sprite.Position = TransformedPosition;
            UpdateRectangles();

            Interaction.Enabled = true;
            // Always resumes in move, whatever state the enemy was in before.
            StateHandler.Switch("move");
        }

        public override void Snapshot()
        {
            base.Snapshot();
            _snapshotData.MoveLeft = MoveLeft;
        }

        public override bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            // ActionButtonB starts a waiting trail only once, while it is still in None mode. All
            // other actions, including ButtonA, go to the base handler.
            if (args.Action == TriggerAction.ActionButtonB && WaitForTrigger && Trail.PlayMode == TrailMode.None)
            {
                Trail.Play(TrailMode);
                return true;
            }
            else
                return base.OnTrigger(sender, args);
        }

        private void UpdateRectangles()
        {
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
        }

        public override void Update(GameTime gameTime)
        {
            // Cleared before the states run, so each frame's movement starts from zero.
            _movement = Vector2.Zero;

            base.Update(gameTime);

            StateHandler.Update(gameTime);

            // A horizontal movement of zero keeps the sprite unflipped, so a standing enemy faces
            // right.
            if (CollisionResult.Movement.X >= 0)
                Flipping = SpriteFlipping.None;
            else
                Flipping = SpriteFlipping.Horizontal;

            // update interaction rectangle
            UpdateRectangles();
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            GenericEnemy enemy = dest as GenericEnemy;
            if (enemy != null)
            {
                // self-check was already in base object,
                // so go with your safety on any other object.

                enemy.DieFrameName = DieFrameName;
                enemy.MoveFrameName = MoveFrameName;
                enemy.SupportGravity = SupportGravity;
                enemy.MoveLeft = MoveLeft;
                enemy.TurnIfGroundless = TurnIfGroundless;
                enemy.Velocity = Velocity;

                // Copies this trail's data into the destination's existing Trail instead of
                // sharing the instance.
                Trail.Copy(enemy.Trail);

                enemy.WaitForTrigger = WaitForTrigger;
                enemy.TrailMode = TrailMode;
            }
        }

        public override void Editor_Draw()
        {
            base.Editor_Draw();
            Trail.DrawDiagnostics();
        }

        public override void Editor_Update(GameTime gameTime)
        {
            _movement = Vector2.Zero;

            base.Editor_Update(gameTime);

            // In the editor, the position is pinned to the trail's first point whenever a trail
            // exists.
            if (!Trail.Empty)
                Position = Trail.First;

            UpdateRectangles();
        }

        public override void Editor_Drag(Vector2 position)
        {
            // The delta is taken before base.Editor_Drag changes Position, so the trail moves by
            // exactly the drag offset.
            Trail.Move(position - Position);
            base.Editor_Drag(position);
        }

        #region States

        private void State_MoveActivate(object data)
        {
            PlayAnimation(MoveFrameName, SpriteAnimationLoop.Repeat);
        }

        private void State_MoveUpdate(GameTime gameTime)
        {
            // A non-empty trail fully drives horizontal and vertical movement. Otherwise the enemy
            // walks by itself.
            if (!Trail.Empty)
            {
                Trail.Update(gameTime);
                _movement.X += Trail.Movement.X;
                _movement.Y += Trail.Movement.Y;
            }
            else
            {
                // whether or not the object should change direction
                if (TurnIfGroundless)
                {
                    // get bottom collision rectangle on side of direction
                    RectangleF bottomRect = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
                    // Builds a 1×2 probe just below the bottom corner on the side it is walking
                    // toward. If that probe touches no normal collision, the direction reverses.
                    if (_horizontalTargetDirection < 0)
                        bottomRect = new RectangleF(bottomRect.Left, bottomRect.Bottom, 1, 2);
                    else
                        bottomRect = new RectangleF(bottomRect.Right, bottomRect.Bottom, 1, 2);

                    // bottom rectangle over no ground?
                    if (World.CollisionHandler.Intersect(bottomRect, CollisionType.Normal) == null)
                        _horizontalTargetDirection *= -1;
                }

                // Reverses when the last collision query reported contact on the side it is
                // heading to.
                if (_horizontalTargetDirection < 0 && CollisionResult.Left)
                    _horizontalTargetDirection = 1; 
                if (_horizontalTargetDirection > 0 && CollisionResult.Right)
                    _horizontalTargetDirection = -1;
                    
                // Example: Velocity 0.1, direction -1 and a 16 ms frame give -1.6 pixels this
                // frame.
                _movement.X += _horizontalTargetDirection * Velocity * (float)gameTime.ElapsedGameTime.TotalMilliseconds;
            }

            if (SupportGravity)
            {
                // Example: a 16 ms frame adds 9.81 × 16 × 0.001 ≈ 0.157 pixels downward.
                _movement.Y += Gravity * (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f;

                // Uses the ground flag from the previous query. On switching to fall it returns
                // before querying, so the enemy does not move this frame.
                if (!CollisionResult.Bottom)
                {
                    StateHandler.Switch("fall");
                    return;
                }
            }

            // enemy enforce the player to fight, when they will haev contact.
            if (Interaction.HasAbility((ulong)InteractionAbility.PlayerFight))
                HandlePlayerFightInteraction();

            // query collision rectangle, to whether or not the enemy can move that far
            RectangleF colRect = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
            // The query clips _movement against normal collisions. The clipped result in
            // CollisionResult.Movement is what actually moves the enemy.
            World.CollisionHandler.Query(colRect, CollisionType.Normal, _movement, CollisionResult);
            Position += CollisionResult.Movement;

            // check for interaction
            World.InteractionHandler.Intersect(Interaction, InteractionResult);
        }

        #endregion
        #region 'die' state

        private void State_DieActivate(object data)
        {
            // The fall speed restarts from zero when dying, and the enemy can no longer start
            // player fights.
            DieContext.Acceleration = 0f;
            FightInteraction.Deactivate();
            Interaction.DeactivateAbility((ulong)InteractionAbility.PlayerFight);
            PlayAnimation(DieFrameName, SpriteAnimationLoop.Idle);
            _movement = Vector2.Zero;
        }

        private void State_DieUpdate(GameTime gameTime)
        {
            // The acceleration grows by 0.0035 per millisecond. After one 16 ms frame it is 0.056,
            // adding 0.056 × 16 ≈ 0.9 pixels on top of about 0.157 from gravity.
            DieContext.Acceleration += 3.5f * 0.001f * (float)gameTime.ElapsedGameTime.TotalMilliseconds; // more in constance ticks
            _movement.X = 0;
            _movement.Y += Gravity * (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f;
            _movement.Y += DieContext.Acceleration * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // query collision rectangle, to whether or not the enemy can move that far
            RectangleF colRect = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
            World.CollisionHandler.Query(colRect, CollisionType.Normal, _movement, CollisionResult);

            // On reaching ground the body stops, and the acceleration restarts for any later drop.
            // In the air it moves by the clipped amount.
            if (CollisionResult.Bottom)
            {
                _movement = Vector2.Zero;
                DieContext.Acceleration = 0f;
            }
            else _movement = CollisionResult.Movement;

            Position += _movement;
        }

        #endregion
        #region 'fall' state

        private void State_FallActivate(object data)
        {
            // The move animation plays once. EnemyFight is off until the fall state is left.
            PlayAnimation(MoveFrameName, SpriteAnimationLoop.None);
            Interaction.DeactivateAbility((ulong)InteractionAbility.EnemyFight);
            FallContext.Acceleration = 0f;
        }

        private void State_FallDeactivate()
        {
            Interaction.ActivateAbility((ulong)InteractionAbility.EnemyFight);
        }

        private void State_FallUpdate(GameTime gameTime)
        {
            FallContext.Acceleration += 3.5f * 0.001f * (float)gameTime.ElapsedGameTime.TotalMilliseconds; // more in constance ticks
            _movement.Y += Gravity * (float)gameTime.ElapsedGameTime.TotalMilliseconds * 0.001f;
            _movement.Y += FallContext.Acceleration * (float)gameTime.ElapsedGameTime.TotalMilliseconds;

            // The ground flag comes from the previous frame's query. The frame that detects
            // landing only switches back to move and does not move the enemy.
            if (CollisionResult.Bottom)
                StateHandler.Switch("move");
            else
            {
                // query collision rectangle, to whether or not the enemy can move that far
                RectangleF colRect = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
                World.CollisionHandler.Query(colRect, CollisionType.Normal, _movement, CollisionResult);
                Position += CollisionResult.Movement;
            }
        }

        #endregion

        #region override Die

        protected override void Die()
        {
            // The base call starts the termination countdown and removes the abilities. Switching
            // to die then runs State_DieActivate.
            base.Die();
            StateHandler.Switch("die");
        }

        #endregion

        #region Helper

        /// <summary>
        /// Per-state accumulator for the die drop. It is reset on entering die and whenever the
        /// body lands.
        /// </summary>
        private class DieStateContext
        {
            public float Acceleration
            {
                get;
                set;
            }

            public DieStateContext()
            {
                Acceleration = 0;
            }
        }

        /// <summary>
        /// Per-state accumulator for the fall drop, reset each time fall is entered.
        /// </summary>
        private class FallStateContext
        {
            public float Acceleration
            {
                get;
                set;
            }

            public FallStateContext()
            {
                Acceleration = 0;
            }
        }

        private struct SnapshotData
        {
            public bool MoveLeft;
        }

        #endregion
    }
}
