/*
 * Runs a platform through three states (idle, crumble and hidden) held in a StateHandler that
 * Update advances each frame. Initialize registers the states and enters idle, which turns
 * collision on and arms a player-contact property. The first contact disarms that property,
 * switches to crumble and adds the object to the world's checkpointed handler. Once the crumble
 * animation completes, the object is either terminated or moved to hidden. Hidden turns collision
 * off and suppresses drawing until ReappearanceDelay milliseconds have passed in that state, then
 * switches back to idle.
 */
using System;
using System.Xml.Serialization;
using Protein;
using Protein.ComponentModel;
using Protein.ComponentModel.Design;
using Protein.DataModel;
using Protein.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Game
{
    /// <summary>
    /// Idle platform that will crumble when used. May or may not reappear after a given amount of time.
    /// </summary>
    [CreatorBrowsable]
    public class CrumbleBridge : GenericObject, IInteractableObject
    {
        /// <summary>
        /// Its callback starts the crumble; it is deactivated on contact and activated again each
        /// time the idle state is entered.
        /// </summary>
        private PlayerContactInteractionProperty _playerContactProperty;
        /// <summary>
        /// Set only by the hidden state's update; Draw skips rendering while it is true.
        /// </summary>
        private bool _hidden = false;
        /// <summary>
        /// Holds the idle, crumble and hidden states registered in Initialize and tracks elapsed
        /// time in the current state.
        /// </summary>
        private StateHandler StateHandler = new StateHandler();


        /// <summary>
        /// Gets the instance of the Interaction class the game object uses to react on contact with other objects.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public InteractionObject Interaction { get; private set; }

        /// <summary>
        /// Redeclared with new so it carries Browsable(false) and ContentSerializerIgnore; the
        /// accessors still read and write the base value.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public new bool Collidable
        {
            get
            {
                return base.Collidable;
            }
            set
            {
                base.Collidable = value;
            }
        }

        /// <summary>
        /// Same pattern as Collidable: the base value is kept but hidden from the editor grid and
        /// content serialization.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public new CollisionEdge CollisionEdges
        {
            get
            {
                return base.CollisionEdges;
            }
            set
            {
                base.CollisionEdges = value;
            }
        }
        
        /// <summary>
        /// Name of SpriteFrame to play when the object has been activated.
        /// </summary>
        [ContentSerializer(Optional=true)]
        [Description("Name of SpriteFrame to play when the object has been activated.")]
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(System.Drawing.Design.UITypeEditor))]
        public HashString ActivatedFrameName { get; set; }       
       
        /// <summary>
        /// Specifies how the activated animation will be played.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Animation looptype when object has been activated.")]
        public SpriteAnimationLoop ActivatedLooptype { get; set; }
        

        /// <summary>
        /// A value of -1 or lower makes a crumbled bridge terminate. A value of 0 or higher is the
        /// time it stays hidden; for example, 2000 keeps it hidden until the hidden state has run
        /// for 2000 ms.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("How many Milliseconds have to elapse, until the Object appears again. Negative value = never.")]
        public int ReappearanceDelay { get; set; }

        /// <summary>
        /// C'tor
        /// </summary>
        public CrumbleBridge()
        {
            ActivatedFrameName = HashString.Empty;
            ActivatedLooptype = SpriteAnimationLoop.Stop;
            // The default of -1 makes the bridge crumble once and never come back.
            ReappearanceDelay = -1;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //Create the Interaction object to be able to react on player impacts
            Interaction = new InteractionObject(this, this.World.Map.Interaction);

            // Needs Interaction to exist already, because the property is bound to it.
            _playerContactProperty = new PlayerContactInteractionProperty(this.Interaction, DispatchPlayerContactInteraction);

            // Idle only has an activate handler, while crumble and hidden also get per-frame
            // update handlers; the null slots are left unused.
            StateHandler.Register("idle", State_IdleActivate, null, null, null);
            StateHandler.Register("crumble", State_CrumbleActivate, null, State_CrumbleUpdate, null);
            StateHandler.Register("hidden", State_HiddenActivate, null, State_HiddenUpdate, null);

            // This has to come after all three Register calls, because the idle state must be
            // known before switching to it.
            StateHandler.Switch("idle", null);
        }

        /// <summary>
        /// Activates the object.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            Interaction.Enabled = true;

            // Only bridges that can reappear are sent back to idle here; a one-shot bridge keeps
            // whatever state it was in.
            if (this.ReappearanceDelay > -1)
            {
              StateHandler.Switch("idle");
            }
        }

        /// <summary>
        /// Deactivates the object.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }

        /// <summary>
        /// Resets the object.
        /// </summary>
        public override void Reset()
        {
            base.Reset();
         
            _hidden = false;

            // Refreshes the interaction bounds so that contacts line up with the current sprite
            // placement after the reset.
            UpdateRectangles();

            this.StateHandler.Switch("idle");

            Interaction.Enabled = true;            
        }


        #region Update and Draw

        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="gameTime">GameTime object.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Runs the current state's update handler after the base update has advanced the
            // animator.
            StateHandler.Update(gameTime);
        }

        public override void Draw()
        {
            if (_hidden)
                return;

            base.Draw();           
        }
        #endregion

        #region Editor Methods BEGIN

        /// <summary>
        /// Update logic when NOT in game mode.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            UpdateRectangles();
        }

        private void UpdateRectangles()
        {
            // The bounds come from the animator's interaction rectangle, with the object's
            // rotation and flipping applied.
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
        }

        #endregion

        #region State Handling

        private void State_IdleActivate(object data)
        {
            this.Collision.Enabled = true;

            _hidden = false;

            // Re-arms contact so that a bridge returning from hidden can crumble again.
            _playerContactProperty.Activate();

            // Restores the normal frame and loop type after a crumble has switched to the
            // activated ones.
            PlayAnimation(base.FrameName, Looptype);
        }

        private void State_CrumbleActivate(object data)
        {
            PlayAnimation(this.ActivatedFrameName, ActivatedLooptype);
        }

        private void State_CrumbleUpdate(GameTime gameTime)
        {
            if (this.Animator.Completed == true)
            {
                // Without a reappearance delay the object is terminated instead of being hidden.
                if (this.ReappearanceDelay <= -1)
                {
                    // Good bye!
                    Terminated = true;
                    return;
                }

                StateHandler.Switch("hidden");          
            }
        }

        private void State_HiddenActivate(object data)
        {
            this.Collision.Enabled = false;
        }

        private void State_HiddenUpdate(GameTime gameTime)
        {
            // Example: with a delay of 3000 and 1200 ms elapsed, the bridge stays hidden. At 3000
            // ms the comparison fails and the bridge switches to idle, which turns collision back
            // on.
            _hidden = (StateHandler.ElapsedMilliseconds < this.ReappearanceDelay);

            if (_hidden == false)
                StateHandler.Switch("idle"); 
        }

        #endregion

        #region Player Interactions

        public void DispatchPlayerContactInteraction(InteractionObject sender, PlayerContactInteractionProperty.Context context)
        {
            // Disarming first stops further contacts during the crumble from switching to crumble
            // again and restarting the animation.
            _playerContactProperty.Deactivate();

            // Look at me...
            StateHandler.Switch("crumble");
            
            // Onscreen, activated -> only this is checkpointed...
            World.CheckpointedHandler.Add(this);
        }

        #endregion
    

        #region Copy()
        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            // If dest is not a CrumbleBridge, only the base properties are copied.
            CrumbleBridge crumble = dest as CrumbleBridge;
            if (crumble != null)
            {
                crumble.ActivatedFrameName = this.ActivatedFrameName;
                crumble.ActivatedLooptype = this.ActivatedLooptype;
                crumble.ReappearanceDelay = this.ReappearanceDelay;
            }
        }
        #endregion
    }
}
