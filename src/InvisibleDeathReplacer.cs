using System.Collections.Generic;
using Protein;

namespace Game
{
    /// <summary>
    /// Replaces each InvisibleDeath by a bare death interaction over its hit box, so the object itself
    /// leaves the update loop. The interaction keeps the InvisibleDeath as its owner.
    /// </summary>
    public class InvisibleDeathReplacer : GameWorldObjectReplacer<InvisibleDeath>
    {
        protected override void Replace(List<GameObject> items, InvisibleDeath invisibleDeath)
        {
            // The InvisibleDeath stays the owner, so contacts still lead back to it.
            InteractionObject interaction = new InteractionObject(invisibleDeath, this.Data.Interaction);
            RectangleF bounds = invisibleDeath.HitBox;
            // The hit box is relative to the object. A box at (-8,-8) on a position of (100,50)
            // becomes (92,42).
            bounds.Offset(invisibleDeath.Position);
            interaction.Bounds = bounds;
            interaction.Enabled = true;

            new DeathInteractionProperty(interaction,
                delegate(InteractionObject sender, ref DeathInteractionProperty.Context context)
                {
                    // The flags are read at contact time, so their current values on the
                    // InvisibleDeath apply.
                    context.KillPlayer = invisibleDeath.KillPlayer;
                    context.KillEnemy = invisibleDeath.KillEnemy;
                });
        }
    }
}
