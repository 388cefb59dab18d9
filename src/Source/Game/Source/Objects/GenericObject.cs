using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using Protein;
using Protein.ComponentModel;
using Protein.ComponentModel.Design;
using Protein.GameWorldObjectEditors;
using Protein.DataModel;
using Protein.Graphics;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Content;

namespace Game
{
    /// <summary>
    /// Generic object that represents in between objects in the map like walls (via collision), bushes and signs or destroyable objects like
    /// chests and cardboard boxes. They all share the same properties: visibility, collision and hitbox.
    /// </summary>
    [CreatorBrowsable]
    public class GenericObject : DrawableGameObject, ICollidableObject, ITriggerableObject
    {

        /// <summary>
        /// Gets the instance of the collision class the gameobject uses to react on collisions.
        /// </summary>
        [Browsable(false)]
        [ContentSerializerIgnore]
        public CollisionObject Collision { get; private set; }

        /// <summary>
        /// Contains trigger actions supported by the GameObject.
        /// </summary>
        [ContentSerializerIgnore]
        [Browsable(false)]
        public TriggerAction SupportedTriggerActions
        {
            get
            {
                TriggerableGameObjectAdapter adapter = new TriggerableGameObjectAdapter(this);
                return adapter.SupportedTriggerActions;
            }
        }

        /// <summary>
        /// If set to false, the GameObject will not be taken into consideration by the collision class.
        /// </summary>
        [ContentSerializer(Optional = true)]
        [Description("Specifies if the GameObject is used for collision checks or not. Set it to false when the player should not collide with it.")]
        public bool Collidable { get; set; }

        /// <summary>
        /// Specifies which edges of the rectangle will block the correpsonding movement.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]       
        public CollisionEdge CollisionEdges { get; set; }

        /// <summary>
        /// Specifies if the block can be interacted with walljumping.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]
        public bool SupportWalljump { get; set; }

        /// <summary>
        /// Specifies if the block can be interacted with wallsliding.
        /// </summary>
        [ContentSerializerAttribute(Optional = true)]
        public bool SupportWallslide { get; set; }

        /// <summary>
        /// Gets or set if debug rectangles should be drawn, where wallslides are supported.
        /// </summary>
        [ContentSerializerIgnore]
        [Category("Editor")]
        [Description("Draw rectangles where wallslides are supported.")]
        public static bool DebugWallslide { get; set; }

        /// <summary>
        /// Gets or set if debug rectangles should be drawn, where walljumps are supported.
        /// </summary>
        [ContentSerializerIgnore]
        [Category("Editor")]
        [Description("Draw rectangles where walljumps are supported.")]
        public static bool DebugWalljump { get; set; }
     
        /// <summary>
        /// C'tor
        /// </summary>
        public GenericObject()
        {
            // Walljump and wallslide default to true here, unlike InvisibleBlock, where they start
            // false.
            Collidable = true;
            CollisionEdges = CollisionEdge.AllSides;
            SupportWalljump = true;
            SupportWallslide = true;
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public override void Initialize()
        {
            base.Initialize();

            //Create the Collision object to be able to react on impacts
            Collision = new CollisionObject(this.World.Map.Collision);
        }

        /// <summary>
        /// Deactivates the object.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // A deactivated object keeps its collision unless it has been terminated.
            if (this.Terminated)
                this.Collision.Enabled = false;
        }

        /// <summary>
        /// Resets the object.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            //Setup the terminator collision object
            Collision.Enabled = this.Collidable && this.LayerId == MapLayerId.StageLayer;
            // Bounds follow the animator's collision rectangle with the current rotation and
            // flipping. In game they are set only on reset.
            Collision.Bounds = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);
            Collision.Edge = CollisionEdges;
            Collision.SupportWalljump = this.SupportWalljump;
            Collision.SupportWallslide = this.SupportWallslide;
        }
        #region Editor Methods (only when build with EDITOR)

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            GenericObject genericObject = dest as GenericObject;

            if (genericObject != null)
            {
                genericObject.Collidable = this.Collidable;
                genericObject.CollisionEdges = this.CollisionEdges;
                genericObject.SupportWalljump = this.SupportWalljump;
                genericObject.SupportWallslide = this.SupportWallslide;
            }

        }

        /// <summary>
        /// Draws the GameObject to the EditorView.
        /// </summary>
        public override void Editor_Draw()
        {
            base.Editor_Draw();

            // The two outlines are inset by different amounts, so both stay visible when both
            // overlays are on.
            if (DebugWallslide && SupportWallslide && Collidable)
            {
                RectangleF rect = Collision.Bounds;
                rect.Inflate(-1f);
                Painter.DrawRectangleOutline(PaintJobTransformMode.World,rect, Depth, Color.LightBlue, PaintPass.Editor);
            }

            if (DebugWalljump && SupportWalljump && Collidable)
            {
                RectangleF rect = Collision.Bounds;
                rect.Inflate(-2f);
                Painter.DrawRectangleOutline(PaintJobTransformMode.World, rect, Depth, Color.Orange, PaintPass.Editor);
            }
        }

        /// <summary>
        /// Update logic when NOT in game mode.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);

            Collision.Bounds = Sprite.GetBounds(Animator.CollisionRectangle, Rotation, Flipping);            
            // Unlike Reset, this ignores the layer, so collision is enabled on every layer while
            // editing.
            Collision.Enabled = Collidable;
        }
    
        #endregion

        #region ITriggerableObject Members

        /// <summary>
        /// Virtual so derived blocks can delay or refuse a trigger before handing it to the
        /// adapter.
        /// </summary>
        public virtual bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            TriggerableGameObjectAdapter adapter = new TriggerableGameObjectAdapter(this);
            return adapter.OnTrigger(sender, args);
        }

        #endregion
    }

    /// <summary>
    /// Blinks for a while after a trigger and only then hands the trigger to the adapter. It also
    /// registers itself with the checkpoint handler.
    /// </summary>
    [CreatorBrowsable]
    public class TriggerAttentionBlock : GenericObject
    {
        private float _remainingTime     =  0;
        /// <summary>
        /// -1 means no countdown is pending. Draw hides the block at even counts, and in C# -1 % 2
        /// is -1, so the block is drawn while idle.
        /// </summary>
        private int _remainingBlinks     =  0;
        private GameObject _triggerSender  = null;
        private TriggerEventArgs _triggerEventArgs = null;

        /// <summary>
        /// Activates the object.
        /// </summary>
        public override void Activate()
        {
            base.Activate();
            // Undoes the collision disable applied while a trigger is pending.
            Collision.Enabled = true;
        }

        /// <summary>
        /// Resets the object.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            _remainingBlinks = -1;
            // Clearing the sender stops a pending countdown from forwarding a trigger after the
            // reset.
            _triggerSender   = null;
            
            Collision.Enabled = true;
        }

        /// <summary>
        /// Updates the object.
        /// </summary>
        /// <param name="gameTime">GameTime object.</param>
        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);

            // Each countdown step lasts 90 ms of game time.
            _remainingTime -= gameTime.ElapsedGameMilliseconds();

            if (_remainingTime < 0 && _remainingBlinks >= 0)
            {
                _remainingTime = 90;

                // The stored trigger is forwarded only once the count has run down to zero.
                if (_remainingBlinks == 0)
                {
                    _remainingBlinks = -1;

                    if (_triggerSender != null)
                    {
                        TriggerableGameObjectAdapter adapterHelper = new TriggerableGameObjectAdapter(this);
                        adapterHelper.OnTrigger(_triggerSender, _triggerEventArgs);
                    }
                }
                else
                    _remainingBlinks--;
            }
        }

        /// <summary>
        /// Draws the object.
        /// </summary>
        public override void Draw()
        {
            if (_remainingBlinks % 2 == 0)
                return;

            base.Draw();
        }

        public override bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            // An active block refuses Delete and Remove, and an inactive one refuses Insert.
            if (this.Active)
            {
                // Out of booth block -> cannot be removed!
                if (args.Action == TriggerAction.Delete ||
                    args.Action == TriggerAction.Remove)
                    return false;
            }
            else if (args.Action == TriggerAction.Insert)
            {
                // Can't be added again
                return false;
            }


            // Collision goes off at once, before the blink countdown ends.
            if (this.Active)
            {
                // Make it unsolid while the blocks move
                if (args.Action == TriggerAction.Hide ||
                    args.Action == TriggerAction.Insert ||
                    args.Action == TriggerAction.Toggle)
                {
                    this.Collision.Enabled = false;
                }
            }

            // The count drops once per 90 ms step, and the trigger is forwarded on the step after
            // it reaches zero, about 16 × 90 = 1440 ms later. Meanwhile the block is drawn at odd
            // counts and hidden at even ones.
            _remainingBlinks = 3 * 5;
            _remainingTime   = 90;
            _triggerSender   = sender;
            _triggerEventArgs = args;

            if (args.Action == TriggerAction.Hide ||
                args.Action == TriggerAction.Toggle ||
                args.Action == TriggerAction.Remove ||
                args.Action == TriggerAction.Delete
                )
            {
                // An inactive block gets the trigger forwarded at once and then blinks from 13.
                // The sender stays stored, so the end of the countdown forwards the same arguments
                // again.
                if (!this.Active)
                {
                    TriggerableGameObjectAdapter adapterHelper = new TriggerableGameObjectAdapter(this);
                    adapterHelper.OnTrigger(_triggerSender, _triggerEventArgs);

                    _remainingBlinks = 3 * 4 + 1;
                    _remainingTime = 90;

                    _triggerEventArgs = args;
                }
            }

            // Checked first because a block may be triggered more than once.
            if (!this.World.CheckpointedHandler.IsAdded(this))
            {
                this.World.CheckpointedHandler.Add(this);
            }

            return true;
        }
    }

    /// <summary>
    /// Splits each GenericObject into a plain drawable copy and, for collidable Stage layer
    /// objects, an InvisibleBlock that carries its collision.
    /// </summary>
    public class GenericObjectReplacer : GameWorldNonAnimatedObjectReplacer<GenericObject>
    {
        protected override void Replace(List<GameObject> items, GenericObject genericObject)
        {
            // The visual copy is added for every object, colliding or not.
            DrawableGameObject drawable = new DrawableGameObject();
            genericObject.Copy(drawable);
            items.Add(drawable);

            // Only the Stage layer collider
            if (genericObject.Collidable == false)
                return;
            if (genericObject.LayerId != MapLayerId.StageLayer)
                return;

            // Always create invisible iron blocks, as otherwise during Immediate deactivation we cannot 
            // quite well reactivate them. We need to make them Immediate, too, then, and always activate them.
            // Better to pool them. Or not?
            InvisibleBlock iron = new InvisibleBlock();
            genericObject.Copy(iron);
            // InvisibleBlock does not derive from GenericObject, so Copy does not carry these
            // collision settings and they are set by hand.
            iron.SupportWalljump = genericObject.SupportWalljump;
            iron.SupportWallslide = genericObject.SupportWallslide;
            iron.CollisionEdges = genericObject.CollisionEdges;
            iron.HitBox = base.GetHitBox(genericObject);

            // Initial iron must have the same bounds as it's storage, as they will use the same rectangles.
            if (genericObject.ActivationBoundsMode == ActivationRectangleMode.StoreRectangle)
            {
                iron.ActivationBounds = iron.HitBox;
            }

            items.Add(iron);
        }
    }
}
