/*
 * A block that hands out a limited number of BouncingCollectable items, one per collect
 * interaction, and then shows a spent frame. Initialize wires a CollectInteractionProperty to
 * DispatchCollectInteraction, registers the idle, bonus and collected states in a StateHandler,
 * and starts in idle. Each dispatch blocks further collects, takes a collectable from the world
 * pool, launches it upward and switches to bonus. When the bonus animation completes, the state
 * returns to idle, which re-enables collecting, or moves to collected once BonusCount has run out.
 * Snapshot and Reset keep BonusCount in a SnapshotData, so a restart restores the remaining items.
 */
namespace Game
{
    using Protein;
    using Protein.ComponentModel;
    using Protein.Graphics;
    using System;
    using System.Drawing.Design;
    using Microsoft.Xna.Framework;
    using System.Linq.Expressions;
    using System.Xml.Serialization;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Media;
    
    // This collectable object has an activated state that displays when the animation/interaction is
    // in play. Additionally, it does have a maximum number of collectables it contains, after which
    // it changes into a permanently collected state.
    // The criteria for activating it and letting it drop is the interaction with the player. A dropped
    // object pops out upwards and has some physic applied.
    // Features:
    //   - Brick-bonus consists in interaction rectangle that should be larger than the actual sprite
    //     rectangle.
    //   - Contains [BonusCount]-many dropped objects of the type BouncingCollectable. With each
    //     interaction, one of these objects gets activated.
    //   - If [BonusCount] objects have been dropped, the sprite gets replaced with [CollectedFrameName].
    [CreatorBrowsable]
    public class BrickBonus : GenericObject, IInteractableObject
    {
        /// <summary>
        /// Only State_IdleActivate turns this on, and every dispatch turns it off first. So at most
        /// one item drops per idle period, and none drop while the bonus or collected animation
        /// plays.
        /// </summary>
        private CollectInteractionProperty _collectProperty;

        // --------------------------------------------------
        // PUBLIC PROPERTIES
        // --------------------------------------------------

        [ContentSerializerIgnore]
        [Browsable(false)]
        public InteractionObject Interaction { get; private set; }
        
        /// <summary>
        /// Played in the bonus state after each collect; State_BonusUpdate leaves that state only
        /// once Animator reports the animation completed.
        /// </summary>
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        [Description("Name of SpriteFrame to replay when the object has been activated, e.g. player is " + 
                     "interacting with it.")]
        public HashString ActivatedFrameName { get; set; }
        
        /// <summary>
        /// Played when State_BonusUpdate finds BonusCount at or below zero; the collected state has
        /// no transition out, so the block stays spent until Reset.
        /// </summary>
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        [Description("Name of SpriteFrame to replay when the object has been collected, e.g. player has " + 
                     "bumped out all its bonus items.")]
        public HashString CollectedFrameName { get; set; }
        
        /// <summary>
        /// Decremented on every collect. With 2, the first hit drops an item and leaves 1, so the
        /// block returns to idle; the second drops one and leaves 0, so it goes to collected.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Number of bonus items the object contains.")]
        public int BonusCount { get; set; }

        /// <summary>
        /// Assigned to the FrameName of each spawned collectable.
        /// </summary>
        [Editor(typeof(Protein.CustomUITypeEditors.FrameNameUITypeEditor), typeof(UITypeEditor))]
        [ContentSerializer(Optional = true)]
        [Description("Name of SpriteFrame of bonus item that will pop out. Must be on the sheet " +
                     "specified by 'SheetFileName'")]
        public HashString BonusFrameName { get; set; }
        
        [ContentSerializer(Optional = true)]
        public SpriteAnimationLoop ActivatedLooptype { get; set; }
        
        [ContentSerializer(Optional = true)]
        public SpriteAnimationLoop CollectedLooptype { get; set; }

        // Stores data that can be restored on reset.
        private SnapshotData _snapshotData = new SnapshotData();
        
        /// <summary>
        /// Drives the idle, bonus and collected states; only bonus has an update callback.
        /// </summary>
        private StateHandler StateHandler = new StateHandler();

        // --------------------------------------------------
        // C'TOR/D'TOR
        // --------------------------------------------------
        
        public BrickBonus()
            : base()
        {
            ActivatedFrameName = HashString.Empty;
            CollectedFrameName = HashString.Empty;
            
            // By default each block holds one item.
            BonusCount = 1;
            
            AbsoluteAnimationTiming = false;
            
            ActivatedLooptype = SpriteAnimationLoop.None;
            CollectedLooptype = SpriteAnimationLoop.None;
        }

        // --------------------------------------------------
        // PUBLIC METHODS
        // --------------------------------------------------
        
        public override void Initialize()
        {
            base.Initialize();
            
            // Reset, Activate, Deactivate and UpdateRectangles all use Interaction, so they depend
            // on Initialize having run first.
            Interaction = new InteractionObject(this, World.Map.Interaction);
            
            _collectProperty = new CollectInteractionProperty(Interaction, 
                                                              DispatchCollectInteraction);

            StateHandler.Register("idle", 
                          State_IdleActivate,
                          null,
                          null,
                          null);
            StateHandler.Register("bonus", 
                          State_BonusActivate,
                          null,
                          State_BonusUpdate,
                          null);
            StateHandler.Register("collected", 
                          State_CollectedActivate,
                          null,
                          null,
                          null);
            // Entering idle activates the collect property and plays the base frame.
            StateHandler.Switch("idle", null);
            
            // Fills the pool that DispatchCollectInteraction draws from; that method still checks
            // for a null result from World.FromPool.
            World.CreatePool(typeof(BouncingCollectable), 50);
        }
        
        public override void Reset()
        {
            base.Reset();
            
            // Reset current states.
            BonusCount = _snapshotData.BonusCount;
            // BonusCount has just been restored from the last Snapshot; if Snapshot never ran,
            // SnapshotData still holds its int default of 0.
            PlayAnimation(FrameName,
                          Looptype);
            // Re-entering idle turns the collect property back on, including after the collected
            // state.
            StateHandler.Switch("idle");
            
            // Turns the interaction object back on after a possible Deactivate.
            Interaction.Enabled = true;
        }

        public override void Snapshot()
        {
            base.Snapshot();
            
            // Pairs with World.CheckpointedHandler.Add in DispatchCollectInteraction, so a
            // checkpoint records the count left after each collect.
            _snapshotData.BonusCount = BonusCount;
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

        // --------------------------------------------------
        // DELEGATES
        // --------------------------------------------------

        public void DispatchCollectInteraction(InteractionObject sender, ref CollectInteractionProperty.Context context)
        {
            // Turned off first, so further contacts during the bonus animation are ignored;
            // State_IdleActivate turns it back on.
            _collectProperty.Deactivate();

            // Spawn token/collectable.
            BouncingCollectable collectable;
            
            // Pop-out speed.
            Vector2 speed;
            
            // Post-decrement: the test sees the old value, and the count drops on every call. With
            // 1, an item spawns and 0 remains.
            if (BonusCount-- > 0)
            {
                collectable = World.FromPool<BouncingCollectable>();

                if (collectable != null)
                {
                    // The next two lines replace the normalized partner movement with X 0 and Y
                    // -1. So speed always ends as (0, -600), whichever way the partner moved.
                    speed = Vector2.Normalize(context.PartnerMovement);
                    speed.Y = -1.0f;
                    speed.X = 0.0f;
                    speed.Normalize();
                    speed *= 600.0f;
                    
                    collectable.FrameName = BonusFrameName;
                    // A 256 by 256 box centred on the collectable's origin, running from -128 to
                    // 128 on each axis.
                    collectable.ActivationBounds = new RectangleF(-128, -128, 256, 256);
                    // The item starts at the block's position and receives the pop-out impulse.
                    collectable.Position = Position;
                    collectable.ApplyForce(speed);
                }
            }

            // The bonus state plays ActivatedFrameName and then chooses between idle and
            // collected.
            StateHandler.Switch("bonus");
            
            // Make sure a checkpoint can save the new state.
            World.CheckpointedHandler.Add(this);
            
            // DO NOT GIVE ANY REWARD FOR THE BONUS OBJECT ITSELF!
            context.Out_Score = 0;
            // Only the dropped item rewards the player; a score of zero and category None make the
            // block itself worth nothing.
            context.Out_Category = CollectableCategory.None;
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            
            StateHandler.Update(gameTime);

            // Interaction bounds follow the current animation frame's interaction rectangle, with
            // rotation and flipping applied.
            UpdateRectangles();
        }

        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);
            
            // Keeps the interaction bounds in step while the object is edited.
            UpdateRectangles();
        }

        // --------------------------------------------------
        // PRIVATE METHODS
        // --------------------------------------------------
        
        private void UpdateRectangles()
        {
            Interaction.Bounds = Sprite.GetBounds(Animator.InteractionRectangle,
                                                  Rotation,
                                                  Flipping);
        }

        private void State_IdleActivate(object data)
        {
            _collectProperty.Activate();
            
            PlayAnimation(FrameName,
                          Looptype);
        }

        private void State_BonusActivate(object data)
        {
            PlayAnimation(ActivatedFrameName,
                          ActivatedLooptype);
        }

        private void State_BonusUpdate(GameTime gameTime)
        {
            if (Animator.Completed)
            {
                // The dispatch has already decremented BonusCount, so 0 here means the last item
                // has dropped.
                if (BonusCount > 0)
                {
                    StateHandler.Switch("idle");
                }
                else
                {
                    StateHandler.Switch("collected");
                }
            }
        }

        private void State_CollectedActivate(object data)
        {
            PlayAnimation(CollectedFrameName, 
                          CollectedLooptype);
        }
        
        // --------------------------------------------------

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            // Copies only the editor-set fields; BonusCount goes across at its current value, not
            // the snapshot value.
            BrickBonus bonus = dest as BrickBonus;

            if (bonus != null)
            {
                bonus.ActivatedFrameName = ActivatedFrameName;
                bonus.CollectedFrameName = CollectedFrameName;
                bonus.BonusCount = BonusCount;
                bonus.BonusFrameName = BonusFrameName;
                bonus.ActivatedLooptype = ActivatedLooptype;
                bonus.CollectedLooptype = CollectedLooptype;
            }
        }
    }
}
