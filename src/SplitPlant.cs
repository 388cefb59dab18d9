using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
    /// <summary>
    /// Implements a plant that spits out something.
    /// </summary>
    [CreatorBrowsable]
    public class SplitPlant : DrawableGameObject, TrailWanderer, IInteractableObject, ILinkProviderGameObject
    {
        // Major sub systems
        PlayerContactInteractionProperty _playerContactProperty;
        FallingDeath _prototype;
        StateHandler _stateHandler = new StateHandler();

        // Internal state
        HashString _pendingState;
        IGameDifficultyService _difficultyService;

        /// <summary>
        /// Gets/sets the trail.
        /// </summary>
        [Browsable(false)]
        [ContentSerializer(Optional = true)]
        public Trail Trail { get; set; }

        /// <summary>
        /// Gets/sets the interaction object.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public InteractionObject Interaction { get; private set; }

        /// <summary>
        /// Gets/sets the frame name when plant opens.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("FrameName when plant opens."), Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HashString OpenFrameName { get; set; }

        /// <summary>
        /// Gets/sets how to play the OpenFrameName animation.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Sets how to play the OpenFrameName animation.")]
        public SpriteAnimationLoop OpenLooptype { get; set; }

        /// <summary>
        /// Gets/sets an offset where the FallingDeaths falls out.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("An offset where the FallingDeaths falls out.")]
        public Vector2 SpitOffset { get; set; }
        
        /// <summary>
        /// Gets/sets the frame name when plant closes.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("FrameName when plant closes."), Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HashString CloseFrameName { get; set; }
        
        /// <summary>
        /// Gets/sets how to play the CloseFrameName animation.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Sets how to play the CloseFrameName animation.")]
        public SpriteAnimationLoop CloseLooptype { get; set; }

        /// <summary>
        /// Gets/sets the UID of the prototype FallingDeath object which gets spit out.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Sets the UID of the FallingDeath prototype."), Editor(typeof(TargetUIDUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HashString PrototypeUID { get; set; }

        /// <summary>
        /// Gets/sets the minimum difficulty when this Object gets available.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Specifies the minimum difficulty when this Object gets available.")]
        public GameDifficulty MinimumDifficulty { get; set; }

        /// <summary>
        /// Gets/sets the maximum difficulty when this Object is available.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Specifies the maximum difficulty when this Object is available.")]
        public GameDifficulty MaximumDifficulty { get; set; }

        /// <summary>
        /// Returns this object.
        /// </summary>
        /// <returns>This.</returns>
        public ITrail GetTrailInterface()
        {
            return this.Trail;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public SplitPlant()
        {
            OpenLooptype = SpriteAnimationLoop.Rewind;
            CloseLooptype = SpriteAnimationLoop.Rewind;
            SpitOffset = Vector2.Zero;
            Trail = new Trail();
            Priority = GameObjectPriority.Three;
            MinimumDifficulty = GameDifficulty.Easy;
            MaximumDifficulty = GameDifficulty.Hard;
        }

        /// <summary>
        /// Called when the GameObject has been added and the engine is about to run.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Setup properties
            Interaction = new InteractionObject(this, World.Map.Interaction);
            _playerContactProperty = new PlayerContactInteractionProperty(Interaction, DispatchPlayerContactInteraction);

            // Get other services
            _difficultyService = Game.Services.GetService(typeof(IGameDifficultyService)) as IGameDifficultyService;

            // Prepare state handler
            _stateHandler.Register("idle", State_IdleActivate, null, State_IdleUpdate, null);
            _stateHandler.Register("open", State_OpenActivate, null, State_OpenUpdate, null);
            _stateHandler.Register("spit", State_SpitActivate, null, State_SpitUpdate, null);
            _stateHandler.Register("close", State_CloseActivate, null, State_CloseUpdate, null);
            // Idle is the initial state, and Reset returns to it, discarding any state in
            // progress.
            _stateHandler.Switch("idle");
        }

        /// <summary>
        /// Reset world members.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // Determine prototype
            _prototype = World.FindByUID(PrototypeUID) as FallingDeath;

            // Update state
            _pendingState = HashString.Empty;
            // The object is snapped to the first trail point before the sprite is placed, so the
            // sprite uses the trail position rather than the stored one. An empty trail keeps the
            // current Position.
            if (!Trail.Empty)
                Position = Trail.First;
            Sprite.Position = TransformedPosition;
            _stateHandler.Switch("idle");
            // Interaction follows Active on reset, and Activate and Deactivate toggle it
            // afterwards.
            Interaction.Enabled = Active;
            UpdateInteractionRectangle();

            // Check difficulty
            if ((!World.Edit) && (_difficultyService != null) && (!_difficultyService.IsInsideGameDifficulty(MinimumDifficulty, MaximumDifficulty)))
                Terminated = true;
        }

        /// <summary>
        /// Activates the Object.
        /// </summary>
        public override void Activate()
        {
            base.Activate();

            // Turn back interaction
            Interaction.Enabled = true;
        }

        /// <summary>
        /// Deactivates the Object.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // Reset interaction
            Interaction.Enabled = false;
        }

        /// <summary>
        /// Updates the Object.
        /// </summary>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            _stateHandler.Update(gameTime);
        }

        #region States
        #region idle

        /// <summary>
        /// Called when the idle state is activated.
        /// </summary>
        /// <param name="data">Optional data.</param>
        void State_IdleActivate(object data)
        {
            PlayAnimation(FrameName, Looptype);
        }

        /// <summary>
        /// Updates the idle state.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        void State_IdleUpdate(GameTime gameTime)
        {
            // Only idle and spit consume a pending request. Open and close leave it queued until
            // they finish, so a Leave during opening takes effect once spitting begins.
            if (!HashString.IsNullOrEmpty(_pendingState))
            {
                var state = _pendingState;
                // This is cleared before switching so the same request is not applied again on the
                // next update.
                _pendingState = HashString.Empty;
                _stateHandler.Switch(state);
            }
        }

        #endregion
        #region open

        /// <summary>
        /// Called when the open state is activated.
        /// </summary>
        /// <param name="data">Optional data.</param>
        void State_OpenActivate(object data)
        {
            PlayAnimation(OpenFrameName, OpenLooptype);
        }

        /// <summary>
        /// Updates the open state.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        void State_OpenUpdate(GameTime gameTime)
        {
            if (Animator.Completed)
            {
                // Without a prototype there is nothing to spit, so the spit state is skipped.
                if (_prototype == null)
                    _stateHandler.Switch("close");
                else
                    _stateHandler.Switch("spit");
            }
        }

        #endregion
        #region close

        /// <summary>
        /// Called when the close state is activated.
        /// </summary>
        /// <param name="data">Optional data.</param>
        void State_CloseActivate(object data)
        {
            PlayAnimation(CloseFrameName, CloseLooptype);
        }

        /// <summary>
        /// Updates the close state.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        void State_CloseUpdate(GameTime gameTime)
        {
            if (Animator.Completed)
                _stateHandler.Switch("idle");
        }

        #endregion
        #region spit

        /// <summary>
        /// Called when the spit state is activated.
        /// </summary>
        /// <param name="data">Optional data.</param>
        void State_SpitActivate(object data)
        {
            // The pool may be exhausted. Then nothing is spawned this time and the state still
            // runs its loop timing.
            var fallingdeath = World.FromPool<PoolableFallingDeath>();
            if (fallingdeath != null)
            {
                // The prototype is copied first so the fields set below override the copied
                // values.
                _prototype.Copy(fallingdeath);

                fallingdeath.Position = Position + SpitOffset;
                // The spawned object must not loop or follow the prototype's trail itself, because
                // repetition is driven by this plant's spit loop.
                fallingdeath.Loop = false;
                fallingdeath.Trail.Clear();
                // Reset runs after position, loop and trail are set so it starts from those
                // values. The fall is triggered last, on the reset object.
                fallingdeath.Reset();
                fallingdeath.TriggerFall();
            }
        }

        /// <summary>
        /// Updates the spit state.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        void State_SpitUpdate(GameTime gameTime)
        {
            // Handle pending states switch
            if (!HashString.IsNullOrEmpty(_pendingState))
            {
                var state = _pendingState;
                _pendingState = HashString.Empty;
                _stateHandler.Switch(state);
                // Return so that a close request is not followed by another spawn in the same
                // update.
                return;
            }

            // Handle spit loop
            if (_prototype.Loop)
            {
                // Spit is only entered when _prototype was non-null in the open state, so it is
                // not dereferenced as null here.
                if (_stateHandler.ElapsedMilliseconds >= _prototype.LoopDelay)
                {
                    // Switching to "spit" again reruns State_SpitActivate and spawns another
                    // object. For example, a LoopDelay of 500 gives one spawn per 500 ms of state
                    // time while the player stays. With a LoopDelay of 0 or less the elapsed test
                    // always passes, and this guard keeps it from respawning on every update.
                    if (_prototype.LoopDelay > 0)
                        _stateHandler.Switch("spit");
                }
            }
        }
        #endregion
        #endregion

        /// <summary>
        /// Dispatches player contact interaction.
        /// </summary>
        /// <param name="sender">Interaction object.</param>
        /// <param name="context">Event arguments with contact details.</param>
        void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            switch (context.Action)
            {
                case PlayerContactInteractionProperty.Action.Enter:
                    // Contact only queues a state and the state updates apply it. If Enter and
                    // Leave arrive before an update, the later one wins.
                    _pendingState = "open";
                    break;

                case PlayerContactInteractionProperty.Action.Leave:
                    _pendingState = "close";
                    break;
            }
        }

        /// <summary>
        /// Update the Object with editor semantics.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        public override void Editor_Update(GameTime gameTime)
        {
            // Bounds are refreshed from the trail before the base update, so trail edits in the
            // editor move the contact area.
            UpdateInteractionRectangle();
            base.Editor_Update(gameTime);
        }

        /// <summary>
        /// Draws the Object with editor semantics.
        /// </summary>
        public override void Editor_Draw()
        {
            base.Editor_Draw();

            // Draw trail
            if (!Trail.Empty)
                Position = Trail.First;
            Trail.DrawDiagnostics();
            Painter.DrawRectangleOutline(PaintJobTransformMode.Camera, Trail.Bounds, Depth, Color.Plum, PaintPass.Base2);

            // Draw difficulty information
            if (World.DebugDifficulty)
            {
                // The label is drawn only when the range differs from the Easy to Hard default set
                // in the constructor.
                if ((MinimumDifficulty != GameDifficulty.Easy) || (MaximumDifficulty != GameDifficulty.Hard))
                    Painter.DrawDebugString(PaintJobTransformMode.Camera, string.Format("SplitPlant\n{0}-{1}", MinimumDifficulty, MaximumDifficulty),
                        EditorBounds.TopLeft + new Vector2(4, 4), Depth, new Color(0, 0, 0, 0.5f), Color.White, new Vector2(8, 8), PaintPass.Base2);
            }

            // Draw missing prototype
            if (!HashString.IsNullOrEmpty(PrototypeUID) && (_prototype == null))
                Painter.DrawDebugString(PaintJobTransformMode.Camera, "Missing Prototype", EditorBounds.TopLeft + new Vector2(4, 4), Depth, Color.Red, Color.White, Vector2.One, PaintPass.Base2);
        }

        /// <summary>
        /// Drags the object with editor semantics.
        /// </summary>
        /// <param name="position">Origin reference drag position.</param>
        public override void Editor_Drag(Vector2 position)
        {
            // The trail is moved by the drag delta before base changes Position, because the delta
            // is measured against the old position.
            Trail.Move(position - Position);
            base.Editor_Drag(position);
        }

        /// <summary>
        /// Updates the interaction rectangle.
        /// </summary>
        void UpdateInteractionRectangle()
        {
            // The contact area is the whole trail bounds, not the sprite bounds.
            Interaction.Bounds = Trail.Bounds;
        }

        /// <summary>
        /// Copies the public game interface properties to another GameObject.
        /// </summary>
        /// <param name="dest">Another GameObject.</param>
        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            // Store Object related properties to prefab
            var target = dest as SplitPlant;
            if (target != null)
            {
                // This copies this plant's trail into the target's own trail instead of sharing
                // the instance.
                Trail.Copy(target.Trail);
                target.OpenFrameName = OpenFrameName;
                target.OpenLooptype = OpenLooptype;
                target.CloseFrameName = CloseFrameName;
                target.CloseLooptype = CloseLooptype;
                target.SpitOffset = SpitOffset;
                target.MinimumDifficulty = MinimumDifficulty;
                target.MaximumDifficulty = MaximumDifficulty;
                target.PrototypeUID = PrototypeUID;
            }
        }

        /// <summary>
        /// Gets a list of referenced objects.
        /// </summary>
        /// <param name="dest">Collection of references.</param>
        public void GetLinks(ICollection<HashString> dest)
        {
            // An empty UID references nothing, so it is not reported as a link.
            if (!HashString.IsNullOrEmpty(PrototypeUID))
                dest.Add(PrototypeUID);
        }
    }
}
