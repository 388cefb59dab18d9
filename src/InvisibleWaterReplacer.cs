using System.Collections.Generic;
using Protein;

namespace Game
{
    /// <summary>
    /// Replaces each InvisibleWater by a bare water interaction over its hit box. The interaction keeps the
    /// InvisibleWater as its owner, so a swimmer can still tell the water by its UID.
    /// </summary>
    public class InvisibleWaterReplacer : GameWorldObjectReplacer<InvisibleWater>
    {
        /// <summary>
        /// The interaction covers the hit box in world space. A hit box of (-16, -16, 32, 32) on an
        /// object at (100, 50) covers (84, 34, 32, 32).
        /// </summary>
        protected override void Replace(List<GameObject> items, InvisibleWater invisibleWater)
        {
            InteractionObject interaction = new InteractionObject(invisibleWater, this.Data.Interaction);
            RectangleF bounds = invisibleWater.HitBox;
            bounds.Offset(invisibleWater.Position);
            interaction.Bounds = bounds;
            interaction.Enabled = true;

            new WaterInteractionProperty(interaction,
                delegate(InteractionObject sender, ref WaterInteractionProperty.Context context)
                {
                    // The water's handler only resets the swimmer's context; the water itself does
                    // nothing else.
                    context.Reset();
                });
        }
    }
}
