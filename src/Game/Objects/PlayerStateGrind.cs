namespace Game
{
    using Protein;
    using System;
    using Microsoft.Xna.Framework;
    using Microsoft.Xna.Framework.Input;

    /// <summary>
    /// Keeps the player on a grind trail with gravity off. The player leaves on a jump, on down
    /// where the grindable allows leaving, after stalling too long, or when the trail goes out of
    /// range.
    /// </summary>
    public class PlayerStateGrind : PlayerBaseState
    {
        // Interaction ability that lets the player grind.
        private const ulong GrindAbility = Interactions.Grind;

        // Minimum duration to keep up acceleration.
        private float _minAccelerationTime;

        // For how long to block interaction potentially taking us back into grind-state.
        // This is used for when players slide off a grindable, e.g. logs.
        private float _blockDuration;

        /// <summary>
        /// Filled by GrindInteractionProperty.Execute in HandleInteraction and read in Update. It
        /// is reset on deactivation so old Out_ values don't carry over.
        /// </summary>
        private GrindInteractionProperty.Context _interactionContext = new GrindInteractionProperty.Context();

        // Store the [n = 2] latest nonzero-movements for jump acceleration.
        private Ringbuffer<Vector2> _movementHistory = new Ringbuffer<Vector2>(2);

        // --------------------------------------------------
        // C'TOR/D'TOR
        // --------------------------------------------------

        public PlayerStateGrind(Player owner, string name, 
                                PlayerStateDef def1, PlayerStateDef def2)
            : base(owner, name, def1, def2)
        {
        }
        
        // --------------------------------------------------
        // PUBLIC METHODS
        // --------------------------------------------------

        public override void Activate(object data)
        {
            base.Activate(data);

            _blockDuration = 0.0f;
            _minAccelerationTime = 0.0f;
            
            // We need at least two decent movements to jump in case we fell off grindables.
            _movementHistory.Clear();
            // Seeded with the entry movement, so the history always holds at least one entry when
            // Update reads its last element.
            _movementHistory.Add(Movement);
            
            // While grind-state is active, we shouldn't be able to GRAB any other grind-object.
            Interaction.DeactivateAbility(GrindAbility);
            
            // Paired with PopUseGravity in Deactivate, so the push and pop must stay balanced.
            PushUseGravity(false);
        }
        
        public override void Deactivate()
        {
            base.Deactivate();

            _interactionContext.Reset();

            Interaction.ActivateAbility(GrindAbility);

            PopUseGravity();
        }
        
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Cleared every frame because the trail position, not acceleration, drives the player
            // here.
            Acceleration = Vector2.Zero;
            
            // Check if player wants to jump off the grind-object. 
            bool jumpOff = Input.GetClicked("jump");
            bool notStandingOn = Input.GetClicked("down") &&
                                 _interactionContext.Out_SupportLeave;
            
            // If the platform can be left-standing-on's we use a timeout that removes acceleration
            // after a specified timeout. This should remove un-necessary acceleration when the player
            // is basically standing on the platform and has stopped application an diredcitonal force.
            if (_interactionContext.Out_SupportLeave && _minAccelerationTime >= Balancing.GrindPreFallDuration)
            {
                // Stalling counts as leaving: once the slow-movement time reaches
                // GrindPreFallDuration on a leavable grindable, the player drops off.
                notStandingOn = true;
            }
            
            if (notStandingOn)
            {
                // In milliseconds, counted down in HandleInteraction to keep the player from
                // re-grabbing the grindable just left.
                _blockDuration = Balancing.GrindPostFallDuration;
            }

            // We prefer the last movevemnt to compute the x-portion of the jump.
            if (notStandingOn || jumpOff || _interactionContext.Out_Trail.IsOutOfRange)
            {
                // Get the latest movement.
                Vector2 jumpMove = _movementHistory[_movementHistory.Count - 1];

                // If we used a vertical grind-collision (or similar), don't try x-movement history.
                if (_movementHistory.Count > 1)
                {
                    // Get the latest and the last history-movement and compute the angle between them.
                    Vector2 newestMove = _movementHistory[0];
                    Vector2 secondMove = _movementHistory[1];

                    // A dot product of normalized vectors below 0.5 means the two moves differ by
                    // more than 60°.
                    if (Vector2.Normalize(newestMove).Dot(Vector2.Normalize(secondMove)) < 0.5f)
                    {
                        // Take the older movement move as last one was likely vertical.
                        jumpMove = _movementHistory[0];
                    }
                }

                // Calculate some sort of parabola. Not exactly but enough for our needs but avoiding
                // having to use tweening-math.
                float x = jumpMove.X / gameTime.ElapsedGameSeconds();
                
                // Converts the per-frame distance into a velocity. For example, 10 per frame at
                // 1/60 s gives 600 per second.
                Vector2 moveWith = Vector2.Zero;

                moveWith.X = x;
                // Negative Y points up, so this is the upward jump impulse.
                moveWith.Y = -Balancing.JumpForce;

                // If we're out-of-range of the current trail, use movement instead of jump-move
                // as we might have added x-portion by accident-
                if (_interactionContext.Out_Trail.IsOutOfRange)
                {
                    // Replaces both components with the velocity of the last move, dropping the
                    // jump impulse.
                    moveWith = jumpMove / gameTime.ElapsedGameSeconds();
                }

                // If player decided to leave the grindable, we might have added some dominant
                // vertical portion that's not wanted: clear it out!
                if (notStandingOn)
                {
                    moveWith.Y = 0.0f;
                }
                
                JumpDataCache.GrindBalancing(moveWith);
                
                SwitchState("jump", JumpDataCache);
                
                // Pass the last interactino movement to the jump-state.
                Movement = jumpMove;

                return;
            }
            
            // Use the trail position to compute the movement so player sticks firmwly to it.
            Vector2 move = _interactionContext.Out_Trail.Position - Owner.Position;
            
            // When the player already sits on the trail position, the previous Movement is kept
            // and recorded again.
            if (move.Length() > 0.0f)
            {
                Movement = move;
            }
            
            _movementHistory.Add(Movement);
            
            // If the player isn't moving much, count the time towards falling off.
            if (Movement.Length() < Balancing.GrindFallMovementThreshold)
            {
                // Milliseconds, compared with GrindPreFallDuration.
                _minAccelerationTime += gameTime.ElapsedGameMilliseconds();
            }
            else
            {
                _minAccelerationTime = 0.0f;
            }
        }

        // Called before initiating interaction-query to configure the query abilities and to
        // be able to override the default interaction resolution behavior.
        public override bool HandleInteraction(GameTime gameTime)
        {
            // Counts down every frame. The grind stays blocked while the value is zero or above,
            // so a 300 ms block holds for about 300 ms.
            _blockDuration -= gameTime.ElapsedGameMilliseconds();

            // Make sure players aren't catching the grind-ability immediately after landing before
            // a grind.
            if (!Interaction.HasAbility(GrindAbility) || _blockDuration >= 0.0f)
            {
                // Activate removes the grind ability, so this always returns false while grinding.
                return false;
            }

            // Find a grind-interaction.
            for (int i = 0; i < InteractionResult.Count; ++i)
            {
                InteractionObject other = InteractionResult[i];

                // The first interaction object whose grind property executes successfully wins.
                InteractionProperty property = other.GetProperty(GrindAbility);

                if (property != null)
                {
                    // Throws InvalidCastException if a different property type is registered under
                    // this ability.
                    GrindInteractionProperty grind = (GrindInteractionProperty) property;
                    
                    // Pass down player-specific information
                    _interactionContext.In_Position = Owner.Position;
                    _interactionContext.In_Movement = Movement;
                    _interactionContext.In_Acceleration = Acceleration;

                    // Execute fills the Out_ fields (normal, trail, leave support) that the checks
                    // below and Update rely on.
                    if (grind.Execute(Interaction, ref _interactionContext))
                    {
                        // Don't grind if we move AWAY from grind-object.
                        Vector2 myMoveDir = Vector2.Normalize(Movement);
                        Vector2 otherNormal = _interactionContext.Out_Normal;
                        
                        // If both vectors point in the same direction, we're moving away.
                        if (myMoveDir.Dot(otherNormal) > 0.0f)
                        {
                            return false;
                        }

                        // Don't trigger GRIND if player's currently holding down - he wants to get
                        // off the grind-platform, e.g. go through it.
                        // NOTE: As long as SupportLeave results in a value of false, holding down
                        //       will be ignoreed. This allows us to still pass through lucky spots.
                        bool holdingDown = Input.GetPressed("down") &&
                                           _interactionContext.Out_SupportLeave;
                        
                        if (holdingDown)
                        {
                            return false;
                        }

                        // Entered with null data. Activate re-reads Movement itself.
                        SwitchState("grind", null);
                        
                        return true;
                    }
                }
            }
            
            return false;
        }
    }
}
