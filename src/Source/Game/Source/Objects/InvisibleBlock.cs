using System;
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
    /// Represents a collidable object that is not part of the tilemaps.
    /// </summary>
    [CreatorBrowsable]
    public class InvisibleBlock : InvisibleGameObject, ICollidableObject, ITriggerableObject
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
        /// Specifies which edges of the rectangle will block the correpsonding movement.
        /// </summary>
        [Description("Which edges should be taken into consideration. Objects that limit left movement, should only have the right edge set. Objects that limit movement downwards, should only have the top edge set.")]
        [ContentSerializer(Optional = true)]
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
        /// C'tor
        /// </summary>
       
        public InvisibleBlock()
        {
            // Walljump and wallslide are left false here, and GenericObjectReplacer sets them
            // explicitly.
            EditorCaption = "Collision";
            CollisionEdges = CollisionEdge.AllSides;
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
        /// Resets the object.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            // HitBox is relative to the object. A 128 by 32 hit box at (0,0) on an object at
            // (400,200) collides over (400,200) to (528,232).
            var rect = this.HitBox;
            rect.Offset(this.TransformedPosition);

            // Always enabled on reset, with no Collidable or layer check.
            Collision.Enabled = true;
            Collision.Bounds = rect;
            Collision.Edge = CollisionEdges;
            Collision.SupportWalljump = this.SupportWalljump;
            Collision.SupportWallslide = this.SupportWallslide;
        }

        /// <summary>
        /// Deactivates the object.
        /// </summary>
        public override void Deactivate()
        {
            base.Deactivate();

            // Collision stays on after deactivation unless the block is terminated.
            if (this.Terminated)
                Collision.Enabled = false;
        }

        #region Editor Methods BEGIN

        public override void Copy(GameObject dest)
        {
            base.Copy(dest);

            InvisibleBlock invisibleBlock = dest as InvisibleBlock;

            if (invisibleBlock != null)
            {
                invisibleBlock.CollisionEdges = this.CollisionEdges;
                invisibleBlock.SupportWalljump = this.SupportWalljump;
                invisibleBlock.SupportWallslide = this.SupportWallslide;
            }
        }

        /// <summary>
        /// Update logic when NOT in game mode.
        /// </summary>
        /// <param name="gameTime">GameTime</param>
        public override void Editor_Update(GameTime gameTime)
        {
            base.Editor_Update(gameTime);

            // Recomputed every editor frame, so the collision follows the block while it is moved.
            RectangleF rect = this.HitBox;
            rect.Offset(this.TransformedPosition);
            
            Collision.Bounds = rect;
            Collision.Enabled = true;
        }

        #endregion
        #region ITriggerableObject Members

        /// <summary>
        /// Passed straight to the adapter, with none of the delay or refusal done in
        /// TriggerAttentionBlock.
        /// </summary>
        public bool OnTrigger(GameObject sender, TriggerEventArgs args)
        {
            TriggerableGameObjectAdapter adapter = new TriggerableGameObjectAdapter(this);
            return adapter.OnTrigger(sender, args);
        }

        #endregion
    }

    [CreatorBrowsable]
    public class CameraRestriction : InvisibleBlock
    {
        /// <summary>
        /// C'tor
        /// </summary>

        public CameraRestriction()
        {
            EditorCaption = "CameraRestriction";
            // Default size of the restricted area is 128 by 32.
            HitBox = new RectangleF(0, 0, 128, 32);
        }

        /// <summary>
        /// Initializes the object.
        /// </summary>
        public override void Initialize()
        {
            // Must run first, because the base creates the Collision object whose type is set
            // next.
            base.Initialize();

            //Make the collision object restrict the camera
            Collision.Type = CollisionType.CameraRestriction;
        }

        public override void Editor_Draw()
        {
            base.Editor_Draw();

            // The red cross spans the collision bounds set by the editor update.
            RectangleF r = this.Collision.Bounds;
            Painter.DrawLine(PaintJobTransformMode.World, r.TopLeft, r.BottomRight, this.Depth, Color.Red, PaintPass.Editor);
            Painter.DrawLine(PaintJobTransformMode.World, r.TopRight, r.BottomLeft, this.Depth, Color.Red, PaintPass.Editor);
        }




    }

}
