/*
 * Brick is a breakable object that the player destroys through a punk-collect interaction.
 * Initialize builds the interaction object and collect property, then registers two states: "idle"
 * re-arms the collect property and plays the normal animation, and "destroyed" disarms it and
 * plays DestroyFrameName once. When the dispatch callback fires, it switches to "destroyed" and
 * adds the brick to the world's checkpointed handler. Once the destroy animation completes, Update
 * terminates the object. Reset returns it to idle.
 */
using System.Drawing.Design;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

using Protein;
using Protein.ComponentModel;
using Protein.CustomUITypeEditors;
using Protein.Graphics;
using Protein.TweakMethods;

namespace Game
{
    [CreatorBrowsable]
    public class Brick : GenericObject, IInteractableObject
    {
        /// <summary>
        /// Created in Initialize. It calls DispatchPunkCollectInteraction, and it is switched on
        /// and off by the state activators.
        /// </summary>
        private PunkCollectInteractionProperty _collectProperty;
        
        [ContentSerializerIgnore]
        [Browsable(false)]
        public InteractionObject Interaction { get; private set; }

        [Description("Name of SpriteFrame to replay when the object is destroying, e.g. player in punkmode is interacting with it.")]
        [Editor(typeof(FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        public HashString DestroyFrameName { get; set; }


        /// <summary>
        /// Holds the "idle" and "destroyed" states registered in Initialize. Update advances it
        /// every frame.
        /// </summary>
        private StateHandler StateHandler = new StateHandler();


        public Brick()
        {
            DestroyFrameName = HashString.Empty;
        }


        public override void Initialize()
        {
            base.Initialize();

            // Interaction and _collectProperty only exist after this runs, so Reset, Activate,
            // Deactivate and the update methods depend on Initialize having been called first.
            Interaction = new InteractionObject(this, World.Map.Interaction);
            _collectProperty = new PunkCollectInteractionProperty(Interaction, DispatchPunkCollectInteraction);

            StateHandler.Register("idle", State_IdleActivate, null, null, null);
            StateHandler.Register("destroyed", State_DestroyedActivate, null, State_DestroyedUpdate, null);
            StateHandler.Switch("idle", null);
        }

        public override void Reset()
        {
            base.Reset();

            PlayAnimation(FrameName, Looptype);

            // Reset can return a destroyed brick to idle. Idle re-enables the collect property, so
            // it can be broken again.
            StateHandler.Switch("idle");
            Interaction.Enabled = true;
        }

        public override void Activate()
        {
            base.Activate();
            Interaction.Enabled = true;
        }


        public override void Deactivate()
        {
            base.Deactivate();
            Interaction.Enabled = false;
        }


        public void DispatchPunkCollectInteraction(InteractionObject sender, ref PunkCollectInteractionProperty.Context context)
        {
            // Switching to "destroyed" deactivates the collect property at once, so a second
            // interaction in the same state does not dispatch again.
            StateHandler.Switch("destroyed");
            World.CheckpointedHandler.Add(this);

            // A brick reports no category and no score to the collector.
            context.Out_Category = CollectableCategory.None;
            context.Out_Score = 0;
        }


        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            StateHandler.Update(gameTime);
            UpdateRectangles();
        }


        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            UpdateRectangles();
        }


        private void UpdateRectangles()
        {
            // The interaction bounds follow the current animation frame, rotation and flipping.
            // This runs both in play and in the editor.
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle, Rotation, Flipping);
        }

        void State_IdleActivate(object data)
        {
            _collectProperty.Activate();
            PlayAnimation(FrameName, Looptype);
        }

        void State_DestroyedActivate(object data)
        {
            _collectProperty.Deactivate();
            PlayAnimation(DestroyFrameName, SpriteAnimationLoop.Once);
        }

        void State_DestroyedUpdate(GameTime gameTime)
        {
            // Termination waits for the single destroy animation to finish playing.
            if (Animator.Completed)
                Terminated = true;
        }

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            var brick = dest as Brick;
            if (brick == null) return;

            brick.DestroyFrameName = DestroyFrameName;
        }
    }
}
