/*
 * A map object that kills the player, enemies, or both on contact, and that can move along a
 * trail. Initialize creates a disabled interaction whose death property calls
 * DispatchDeathInteraction to report the kill flags and the current trail movement. Reset starts
 * the trail, places the object at the trail start, syncs the sprite and interaction bounds, and in
 * play mode terminates the object when the current difficulty is outside its range. Activate and
 * Deactivate toggle the interaction, Update moves the object and its bounds along the trail, and
 * an Enable trigger starts a trail held back by WaitForTrigger.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;

using Protein;
using Protein.ComponentModel;

namespace Game
{
    [CreatorBrowsable]
    public sealed class GenericDeath : DrawableGameObject, TrailWanderer, IInteractableObject, ITriggerableObject
    {
        // ------------------------------------------------------------------------
        // Members
        // ------------------------------------------------------------------------

        IGameDifficultyService _difficultyService;

        // ------------------------------------------------------------------------
        // Properties
        // ------------------------------------------------------------------------

        [Browsable(false)]
        [ContentSerializerIgnore]
        public InteractionObject Interaction { get; private set; }

		/// <summary>
		/// Adds Enable to whatever the default adapter reports, because OnTrigger handles Enable
		/// itself. A new adapter is built on every read.
		/// </summary>
		[Browsable(false)]
		[ContentSerializerIgnore]
		public TriggerAction SupportedTriggerActions
		{
		    get
		    {
		        TriggerableGameObjectAdapter triggerable = new TriggerableGameObjectAdapter(this);
		        return triggerable.SupportedTriggerActions | TriggerAction.Enable;
		    }
		}


		/// <summary>
		/// Specifies a trail on which the object can move.
		/// </summary>
		[Description("Specifies a trail on which the object can move.")]
		[ContentSerializer(Optional = true)]
		public Trail Trail { get; set; }
		
		
		/// <summary>
		/// Specifies how to replay the trail.
		/// </summary>
		[Description("Specifies how to replay the trail.")]
		[ContentSerializer(Optional = true)]
		public TrailMode TrailMode { get; set; }


		/// <summary>
		/// Kill Player.
		/// </summary>
		[Description("Kill Player.")]
		[ContentSerializer(Optional = true)]
		public bool KillPlayer { get; set; }


		/// <summary>
		/// Kill Enemy.
		/// </summary>
		[Description("Kill Enemy.")]
		[ContentSerializer(Optional = true)]
		public bool KillEnemy { get; set; }

		/// <summary>
		/// Stay at the first KeyPoint and wait for TriggerAction.
		/// </summary>
		[Description("Stay at the first KeyPoint and wait for TriggerAction.")]
		[ContentSerializer(Optional = true)]
		public bool WaitForTrigger { get; set; }

        /// <summary>
        /// Specifies the minimum difficulty when this Object gets available.
        /// </summary>
        [Description("Specifies the minimum difficulty when this Object gets available.")]
        [ContentSerializer(Optional = true)]
        public GameDifficulty MinimumDifficulty { get; set; }

        /// <summary>
        /// Specifies the maximum difficulty when this Object is available.
        /// </summary>
        [Description("Specifies the maximum difficulty when this Object is available.")]
        [ContentSerializer(Optional = true)]
        public GameDifficulty MaximumDifficulty { get; set; }


		// ------------------------------------------------------------------------
		// Methods
		// ------------------------------------------------------------------------	
		
		public GenericDeath()
        {
			// By default the object kills both players and enemies and is available at every
			// difficulty from Easy to Hard.
			Trail = new Trail();
			KillPlayer = true;
			KillEnemy = true;
			MinimumDifficulty = GameDifficulty.Easy;
			MaximumDifficulty = GameDifficulty.Hard;
        }
		
        // ------------------------------------------------------------------------
        // Methods: ITrailWanderer
        // ------------------------------------------------------------------------
		
		public Protein.ITrail GetTrailInterface()
		{
			return Trail;
		}

        // ------------------------------------------------------------------------
        // Methods: Handler
        // ------------------------------------------------------------------------

        public override void Initialize()
        {
            base.Initialize();
            
            // The service can be null when none is registered, and Reset then skips the difficulty
            // check.
            _difficultyService = this.Game.Services.GetService(typeof(IGameDifficultyService)) as IGameDifficultyService;
            
            Interaction = new InteractionObject(this, World.Map.Interaction);

			// Stays disabled until Activate, so contact has no effect before activation.
			Interaction.Enabled = false;

			// DispatchDeathInteraction is the callback that fills in the death context for this
			// interaction.
			new DeathInteractionProperty(Interaction, DispatchDeathInteraction);
        }

        public override void Reset()
        {
            base.Reset();

			// With WaitForTrigger set, playback starts in TrailMode.None, and OnTrigger later
			// starts the configured mode.
			Trail.Play( WaitForTrigger ? TrailMode.None : TrailMode );
			if(Trail.Empty == false)
			{
				Position = Trail.First;
			}
			// TransformedPosition is read after Position has been set to the trail start above.
			Sprite.Position = TransformedPosition;
			
            UpdateRectangles();
            Interaction.Enabled = Active;
            
			// Terminated only outside edit mode, so restricted objects stay editable in the
			// editor.
			if(World.Edit == false && _difficultyService != null && _difficultyService.IsInsideGameDifficulty(MinimumDifficulty, MaximumDifficulty) == false)
			{
			    Terminated = true;
			}
        }

        public override void Activate()
        {
            base.Activate();

            Interaction.Enabled = true;
            PlayAnimation(FrameName, Looptype);
        }

        public override void Deactivate()
        {
            base.Deactivate();

            Interaction.Enabled = false;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update (gameTime);

		    if (Trail.Empty == false)
		    {
				// update trail and related values
		        Trail.Update(gameTime);
		        // Trail.Movement is added every frame, so the position accumulates from the start
		        // point that Reset set.
		        Position += Trail.Movement;
				
				// update rectangles
				UpdateRectangles();
		    }
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            GenericDeath gd = dest as GenericDeath;
            // The derived fields are copied only when dest is a GenericDeath; other types get just
            // the base fields.
            if (gd != null)
            {
				Trail.Copy(gd.Trail);
            	gd.TrailMode = TrailMode;
            	gd.KillPlayer = KillPlayer;
            	gd.KillEnemy = KillEnemy;
            	gd.WaitForTrigger = WaitForTrigger;
            	gd.MinimumDifficulty = MinimumDifficulty;
				gd.MaximumDifficulty = MaximumDifficulty;
            }
        }

        public override void Editor_Draw()
        {
            base.Editor_Draw();
			Trail.DrawDiagnostics();

            if (World.DebugDifficulty)
            {
                // Only objects whose range is narrower than the full Easy to Hard range get a
                // debug label.
                if (MinimumDifficulty != GameDifficulty.Easy || MaximumDifficulty != GameDifficulty.Hard)
                {
                    Painter.DrawDebugString(PaintJobTransformMode.Viewport, string.Format("GenericDeath\n{0}-{1}", MinimumDifficulty, MaximumDifficulty), EditorBounds.TopLeft + new Vector2(4, 4), Depth, new Color(0, 0, 0, 128), Color.White, new Vector2(8,8), PaintPass.Normal);
                }
            }
        }
        
        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            
            // In the editor, playback uses the configured mode regardless of WaitForTrigger, and
            // Position is reset to the trail's first point on every editor update.
            Trail.Play(TrailMode);
			if(Trail.Empty == false)
			{
            	Position = Trail.First;
			}
			UpdateRectangles();
        }
		
		public override void Editor_Drag(Vector2 position)
		{
			// The trail is shifted by the same offset as the object. The offset is computed before
			// base.Editor_Drag changes Position.
			Trail.Move(position - Position);

			base.Editor_Drag(position);
		}
		
		// ------------------------------------------------------------------------
		// Methods: Dispatcher
		// ------------------------------------------------------------------------

		private void DispatchDeathInteraction(InteractionObject sender, ref DeathInteractionProperty.Context context)
		{
			// The context receives both kill flags and the trail's current movement, which is zero
			// when the trail is empty.
			context.KillEnemy = KillEnemy;
			context.KillPlayer = KillPlayer;
			
			if(Trail.Empty == false)
			{
				context.Movement = Trail.Movement;
			}
			else
			{
				context.Movement = Vector2.Zero;
			}
        }

		// ------------------------------------------------------------------------
		// Methods : TriggerableGameObject
		// ------------------------------------------------------------------------

		public bool OnTrigger(GameObject sender, TriggerEventArgs args)
		{
			// Enable is handled here only while the object waits and its trail has not started
			// (PlayMode None). Any other action, or a later Enable, goes to the default adapter.
			if(args.Action == TriggerAction.Enable && WaitForTrigger == true && Trail.PlayMode == TrailMode.None)
			{
				Trail.Play(TrailMode);
				return true;
			}
			
		    TriggerableGameObjectAdapter triggerable = new TriggerableGameObjectAdapter(this);
		    return triggerable.OnTrigger(sender, args);
		}

        // ------------------------------------------------------------------------
        // Methods: Services
        // ------------------------------------------------------------------------

        private void UpdateRectangles()
        {
            // Called after every position change, so the interaction rectangle follows the
            // sprite's rotation and flipping.
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
        }
    }
}
