/*
 * Turns each InvisibleBlock into a collision object built from the block's hit box at its
 * position, its collision edges and its wall-jump and wall-slide flags.
 */
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Protein;
using Protein.Graphics;

namespace Game
{
    public class InvisibleBlockReplacer : GameWorldObjectReplacer<InvisibleBlock>
    {
        protected override void Replace(List<GameObject> items, InvisibleBlock invisibleBlock)
        {
            CollisionObject col = new CollisionObject(this.Data.Collision);
            RectangleF pos = invisibleBlock.HitBox;
            // The hit box is relative to the block, so shifting it by the block's position gives
            // world bounds.
            pos.Offset(invisibleBlock.Position);
            col.Enabled = true;
            col.Bounds = pos;
            col.Edge = invisibleBlock.CollisionEdges;
            col.SupportWalljump = invisibleBlock.SupportWalljump;
            col.SupportWallslide = invisibleBlock.SupportWallslide;
        }
    }
}
