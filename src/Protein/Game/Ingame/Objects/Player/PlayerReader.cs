/*
 * Content reader that fills a Player, either a given instance or a new one. It reads the base
 * drawable-object data first, then the balancing values, then two sets of nineteen state
 * definitions, and last the motion-blur count. Every read depends on the one before it, so the
 * order has to match the order in which the asset was written exactly. Moving, adding or removing
 * one read would shift every value after it.
 */
using Microsoft.Xna.Framework.Content;
using Protein;

namespace Game
{
	// make this public, just in case we want to instantiate the reader manually
	public class PlayerReader : ContentTypeReader<Player>
	{
		protected override Player Read(ContentReader input, Player existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new Player();
			}
			// ReadRawObject reads the base-class data without a type header into the same
			// instance, so the shared fields come first in the stream.
			input.ReadRawObject<DrawableGameObject>(existingInstance);

			// READ PLAYER PROPERTIES
			input.ReadObject<PlayerBalancing>(existingInstance.Balancing);

			input.ReadObject<PlayerStateDef>(existingInstance.StateDefIdle1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefWalk1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefDie1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefGrind1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefJump1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefDoubleJump1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefJumpfall1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefPowerup1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefGlide1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefBrake1);		
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefFall1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefBounce1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefWallslide1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefCatapult1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefWalljump1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefSwim1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefTumble1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefGroundPound1);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefStun1);

			// The second set follows the same nineteen-entry order as the first set.
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefIdle2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefWalk2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefDie2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefGrind2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefJump2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefDoubleJump2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefJumpfall2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefPowerup2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefGlide2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefBrake2);	
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefFall2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefBounce2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefWallslide2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefCatapult2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefWalljump2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefSwim2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefTumble2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefGroundPound2);
			input.ReadObject<PlayerStateDef>(existingInstance.StateDefStun2);

			// The last value in the asset, so nothing may be read after it.
			existingInstance.MotionBlurCount = input.ReadInt32();
			
			return existingInstance;
		}
	}
}
