using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;

namespace Game
{
    /// <summary>
    /// Implements a grindable trail.
    /// </summary>
    [CreatorBrowsable]
    public partial class GrindTrailObject : GameObject, IInteractableObject, TrailWanderer, ITriggerableObject
    {
        // Major sub systems
        GrindInteractionProperty _interactionProperty;
        SpriteAnimatationController _animator;

        // Internal state
        HashString _frameName;
        Vector4 _tint;

        /// <summary>
        /// Gets/sets the interaction object.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public InteractionObject Interaction { get; private set; }

        /// <summary>
        /// Gets the trigger actions which this Object can receive..
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                // A new adapter is built on each access.
                var adapter = new TriggerableGameObjectAdapter(this);
                return adapter.SupportedTriggerActions;
            }
        }

        /// <summary>
        /// Gets/sets a value whether this trail gets editor-selected.
        /// </summary>
        static bool NewSelChecked, NewSel;

        /// <summary>
        /// Gets/sets the trail.
        /// </summary>
        [ContentSerializer(Optional = true)]
        public PhysicTrail Trail { get; set; }

        /// <summary>
        /// Gets/sets the name of the SpriteFrame to replay.
        /// This is one entry of the sprite sheet .xml file.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Name of the SpriteFrame to replay. This is one entry of the sprite sheet .xml file.")]
        [Editor(typeof(FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HashString FrameName
        {
            get { return _frameName; }
            set
            {
                // Plays the frame only when a world, sprite sheet and animator exist. Otherwise
                // only the name is stored, and Activate plays it later.
                if ((World != null) && (World.SpriteSheet != null) && (_animator != null) && (value != (HashString)null))
                    _animator.Play(World.SpriteSheet[value], SpriteAnimationLoop.Once);
                _frameName = value;
            }
        }

        /// <summary>
        /// Gets/sets the Tint color of this GameObject.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Color: X=Red, Y=Green, Z=Blue, W=Alpha. Range must be between 0..1."), Category("Appearance:")]
        [Editor(typeof(Vector4ColorUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public Vector4 Tint
        {
            get { return _tint; }
            // Rounded to 3 decimals, then clamped to 0..1. Example: (1.2, 0.12345, -0.1, 1)
            // becomes (1, 0.123, 0, 1).
            set { _tint = Vector4.Clamp(value.Round(3), Vector4.Zero, Vector4.One); }
        }

        /// <summary>
        /// Gets/sets a value whether the Tint value should get multiplied by the layer tint or not.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Whether Tint gets multiplied by the layer Tint."), Category("Appearance:")]
        public bool TintLayer { get; set; }

        /// <summary>
        /// Gets/sets a value whether the Player is allowed to leave the trail.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Specifies whether the Player can leave the trail.")]
        public bool SupportLeave { get; set; }

        /// <summary>
        /// Gets/sets how to blend the texture.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Specifies how the sprite should be blended."), Category("Material")]
        public PaintBlendMode Blending { get; set; }

        /// <summary>
        /// Gets/sets how to use the depth buffer
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Gets/sets how to use the depth buffer"), Category("Material")]
        public PaintDepthStencilMode DepthStencilMode { get; set; }

        /// <summary>
        /// Gets/sets how to sample texture data
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Gets/sets how to sample texture data"), Category("Material")]
        public PaintSamplerStateMode SamplerMode { get; set; }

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
        public GrindTrailObject()
        {
            // Three default keys 100 apart, left to right. This satisfies Draw's left-to-right
            // check and the at-least-two-keys rule, so a new trail is visible and pickable.
            Trail = new PhysicTrail();
            Trail.Keys.Add(new Vector2(0, 0));
            Trail.Keys.Add(new Vector2(100, 0));
            Trail.Keys.Add(new Vector2(200, 0));

            Priority = GameObjectPriority.One;
            _animator = new SpriteAnimatationController();
            // Assigned through the property so the clamping applies.
            Tint = Vector4.One;
            SupportLeave = true;
            Blending = PaintBlendMode.Alpha;
            DepthStencilMode = PaintDepthStencilMode.ZReadWrite;
            SamplerMode = PaintSamplerStateMode.LinearClamp;
            TintLayer = true;
        }

        /// <summary>
        /// Initializes the Object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            // Get interaction
            Interaction = new InteractionObject(this, World.Map.Interaction);
            // Needs World.Map, so Initialize must run before Reset, Activate, Deactivate or
            // UpdateRectangles; those use Interaction.
            _interactionProperty = new GrindInteractionProperty(Interaction, DispatchGrindInteraction);
        }

        /// <summary>
        /// Reset world members.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
            // Bounds are refreshed before interaction is re-enabled, so it does not test stale
            // bounds.
            UpdateRectangles();
            Interaction.Enabled = true;
        }

        /// <summary>
        /// Activates the Object.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            Interaction.Enabled = true;

            // FrameName may have been set before a world was attached, and then the setter did not
            // play it.
            _animator.Play(World.SpriteSheet[FrameName], SpriteAnimationLoop.Once);
        }

        /// <summary>
        /// Deactivates the Object.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }

        /// <summary>
        /// Updates the Object.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            Trail.Update(gameTime);
            _animator.Update(gameTime);

            // Runs after Trail.Update so the bounds follow any movement of the trail this frame.
            UpdateRectangles();
        }

        /// <summary>
        /// Updates all rectangles used by this Object.
        /// </summary>
        void UpdateRectangles()
        {
            var trailbounds = Trail.Bounds;
            // Enlarged so the player is caught slightly off the trail line.
            trailbounds.Inflate(DefaultActivationRectangleExtends);

            Interaction.Bounds = trailbounds;
            EditorBounds = trailbounds;
        }

        /// <summary>
        /// Draws the Object.
        /// </summary>
        public override void Draw()
        {
            base.Draw();

            // Get resulting Tint color
            Color tint = new Color(TintLayer ? Tint * World.Map[LayerId].Tint : Tint);
            // A fully transparent trail draws nothing. Alpha 0 also marks an invisible trail in
            // DispatchGrindInteraction.
            if (tint.A == 0)
                return;

            // Verify trail
            if (!Trail.IsLeftToRight)
            {
                Painter.DrawDebugString(PaintJobTransformMode.Camera, "Trail-Keys must be specified from left to right.", Trail.Keys[Trail.Keys.Count - 1], Depth, new Color(1, 0, 1, 0.5f), Color.White, new Vector2(Trail.Bounds.Width, Trail.Bounds.Height), PaintPass.Base2);
                return;
            }

            // Draw strech sprite job
            if (Trail.Keys.Count >= 2)
            {
                var job = PaintJob<PaintJobStrechSpriteList>.FromPool();
                job.Points = Trail.Keys;
                job.BlendMode = Blending;
                job.Color = tint;
                job.DepthStencilMode = DepthStencilMode;
                job.Origin = _animator.Frame.Pivot;
                job.Pass = PaintPass.ParallaxBackground;
                job.Position = new Vector3(TransformedPosition, Depth);
                job.Shader = Painter.PositionColorTexCoordShader;
                job.ShaderTechnique = PositionColorTexCoordEffect.EncodeTechnique(true);
                job.TexFrame = _animator.Frame.TexFrame;
                job.Texture = _animator.Texture;
                job.TransformMode = PaintJobTransformMode.Camera;
                job.SamplerMode = SamplerMode;
                Painter.AddJob(job);
            }
        }

        /// <summary>
        /// Copies the public game interface properties to another GameObject.
        /// </summary>
        /// <param name="dest">Another GameObject.</param>
        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            // Store Object related properties to prefab
            var target = dest as GrindTrailObject;
            if (target != null)
            {
                // Goes through the setter, so the target replays the frame if it already has a
                // world.
                target.FrameName = FrameName;
                target.Tint = Tint;
                target.TintLayer = TintLayer;
                target.SupportLeave = SupportLeave;
                target.Blending = Blending;
                target.DepthStencilMode = DepthStencilMode;
                target.SamplerMode = SamplerMode;
                // Copies the keys into the target's own trail rather than sharing this instance.
                Trail.Copy(target.Trail);
            }
        }

        /// <summary>
        /// Gets the pick quality for the given position.
        /// </summary>
        /// <param name="position">A position.</param>
        /// <returns>The pick quality which ranges between 0..1.</returns>
        public override float Editor_GetPickQuality(Vector2 position)
        {
            // The command line is read once. The result is cached in statics shared by all grind
            // trails.
            if (!NewSelChecked)
            {
                NewSel = !Commandline.GetBool("-OldSel", false);
                NewSelChecked = true;
            }

            var result = base.Editor_GetPickQuality(position);
            // Only applies when the base pick hits and there are at least two keys. Distances are
            // compared squared. Example: frame height 20 gives a limit of 400, that is 20 units.
            // The frame height never goes below 8.
            if ((NewSel) && (result > 0) && (Trail.Count > 1))
            {
                float width = Math.Max(8, _animator.Frame.TexFrame.Height);   // distance in both ways is valid
                width *= width;

                for (int i = 0; i < Trail.Keys.Count - 1; i++)
                    if (Math2.PointLineDistanceSquared(Trail.Keys[i], Trail.Keys[i + 1], position) < width)
                        return result * 1.1f;

                // A position inside the bounds but away from every segment is not picked.
                return 0;
            }
            return result;
        }

        /// <summary>
        /// Gets a value whether this GameObject is resizable in the editor.
        /// </summary>
        /// <returns>True, if resizable.</returns>
        public override bool Editor_IsResizable()
        {
            return false;
        }

        /// <summary>
        /// Update the Object with editor semantics.
        /// </summary>
        /// <param name="gameTime">Timing values.</param>
        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            UpdateRectangles();

            // Snap first point
            if (!Trail.Empty)
            {
                // Keeps Position on the first key, tolerating a distance of up to 1 unit.
                if ((Position - Trail.Keys[0]).LengthSquared() > 1)
                {
                    var delta = Trail.Keys[0] - Position;
                    Position = Trail.Keys[0];
                    if (ActivationBoundsMode == ActivationRectangleMode.RelativeToPosition)
                        ActivationBounds -= delta;
                }
            }
        }

        /// <summary>
        /// Drags the object with editor semantics.
        /// </summary>
        /// <param name="position">Origin reference drag position.</param>
        public override void Editor_Drag(Vector2 position)
        {
            // Must run before base.Editor_Drag, because the offset uses the old Position.
            Trail.Move(position - Position);
            base.Editor_Drag(position);
        }

        /// <summary>
        /// Draws the Object with editor semantics.
        /// </summary>
        public override void Editor_Draw()
        {
            base.Editor_Draw();
            Trail.DrawDiagnostics();
        }

        /// <summary>
        /// Dispatches player grind interaction.
        /// </summary>
        /// <param name="sender">Interaction object.</param>
        /// <param name="target">Event arguments with contact details.</param>
        /// <returns>Value indicating whether this interaction was dispatched.</returns>
        bool DispatchGrindInteraction(InteractionObject sender, ref GrindInteractionProperty.Context target)
        {
            #region Get intersection line

            // Player movement is tested as a line from In_Position - In_Movement to In_Position +
            // In_Movement. The first segment crossed, in key order, is taken.
            var hitpoint = Vector2.Zero;
            for (int i = 0; i < Trail.Count - 1; i++)
            {
                #region Go further if no intersection of trail segment and player movement

                if (!Math2.LineLineIntersection(Trail.Keys[i], Trail.Keys[i + 1], target.In_Position - target.In_Movement, target.In_Position + target.In_Movement, ref hitpoint))
                    continue;

                #endregion

                // Set contact details
                target.Out_HitPoint = hitpoint;
                target.Out_Direction = Vector2.Normalize(Trail.Keys[i + 1] - Trail.Keys[i]);
                target.Out_Normal = Vector2Extensions.Normal(Trail.Keys[i], Trail.Keys[i + 1]);
                target.Out_Trail = Trail;
                target.Out_SupportLeave = SupportLeave;

                // Resulting velocity
                float startup = target.In_Movement.X * 0.06f;

                // Check if trail needs an initial idle time
                var tint = new Color(Tint);
                // Only invisible trails (alpha 0) get this. When the travel direction along the
                // segment has negative Y, the start speed is halved and clamped to ±0.3. Example:
                // X = 10 gives 0.6, then 0.3. X = 4 gives 0.24, then 0.12.
                if (tint.A == 0)
                {
                    var normmovement = target.In_Movement;
                    normmovement.Normalize();
                    // The direction is flipped when moving left, so the test uses the direction of
                    // travel.
                    if ((normmovement.X < 0 ? target.Out_Direction * -1 : target.Out_Direction).Y < 0)
                    {
                        startup *= 0.5f;
                        startup = MathHelper.Clamp(startup, -0.3f, 0.3f);
                    }
                }

                // Startup trail and return
                Trail.Play(target.Out_HitPoint, startup , float.PositiveInfinity);
                return true;
            }

            #endregion

            // No segment crossed the movement line.
            return false;
        }

        /// <summary>
        /// Receive a message.
        /// </summary>
        /// <param name="sender">The sender of the message.</param>
        /// <param name="args">Event arguments of the trigger.</param>
        /// <returns>Value indicating whether the message is handled.</returns>
        public bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            // A new adapter is built for each message.
            var adapter = new TriggerableGameObjectAdapter(this);
            return adapter.OnTrigger(sender, args);
        }
    }
}
