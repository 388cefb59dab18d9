using System.Collections.Generic;

using Microsoft.Xna.Framework.GamerServices;

using Protein;

namespace Game
{
    // Workaround for naughty forward declaration of GenericDeath in GameWorldNonAnimatedObjectReplacer
    public class GenericDeathReplacer : GameWorldNonAnimatedObjectReplacer<GenericDeath>
    {
        /// <summary>
        /// Only static objects (at most one key point) valid at every difficulty are replaced;
        /// moving or difficulty-limited ones are left as they are.
        /// </summary>
        protected override bool IsMatch(GameObject a)
        {
            if(base.IsMatch(a) == false)
            {
                return false;
            }
            
            GenericDeath d = a as GenericDeath;
            if(d.Trail.Keys.Count > 1)
			{
			    return false;
			}
			
			if(d.MinimumDifficulty != GameDifficulty.Easy)
			{
			    return false;
			}
			
			if(d.MaximumDifficulty != GameDifficulty.Hard)
			{
			    return false;
			}

            return true;
        }
        
        protected override void Replace(List<GameObject> items, GenericDeath genericDeath)
        {
            // The drawable object fills in for all animator names.
            DrawableGameObject drawableGameObject = new DrawableGameObject();
			// The drawable copy is always added, so the visuals survive even when no kill behavior
			// remains.
			genericDeath.Copy(drawableGameObject);
			items.Add(drawableGameObject);

            // The death object doesn't need that drawing capabilities, create an invisible one
            if (genericDeath.KillEnemy == false && genericDeath.KillPlayer == false)
            {
                // Not Death object, done, it is a fake
                return;
            }
			
			// Only objects on the Guts layer get an invisible death; on other layers only the
			// visual copy is kept.
			if(genericDeath.LayerId != MapLayerId.Guts)
			{
			    return;
			}
			
			InvisibleDeath invisibleDeath = new InvisibleDeath();
            genericDeath.Copy(invisibleDeath);
            invisibleDeath.KillEnemy = genericDeath.KillEnemy;
            invisibleDeath.KillPlayer = genericDeath.KillPlayer;
            invisibleDeath.HitBox = GetHitBox(genericDeath);
			// In HitBox mode the activation area must match the new hit box, because the copied
			// bounds came from the original object.
			if(genericDeath.ActivationBoundsMode == ActivationRectangleMode.HitBox)
			{
				invisibleDeath.ActivationBounds = invisibleDeath.HitBox;
			}

            items.Add(invisibleDeath);
        }
    }
}
