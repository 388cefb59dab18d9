/*
 * Content reader that adds a crumble bridge's animation frame, loop mode and reappearance delay
 * after the generic-object data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Graphics;

namespace Game
{
	public class CrumbleBridgeReader : ContentTypeReader<CrumbleBridge>
	{
		protected override CrumbleBridge Read(ContentReader input, CrumbleBridge existingInstance)
		{			
			if(existingInstance == null) {
				existingInstance = new CrumbleBridge();
			}
			input.ReadRawObject<GenericObject>(existingInstance);

			existingInstance.ActivatedFrameName = input.ReadObject<HashString>();
			// The loop mode is stored as a 32-bit integer and cast without a check, so an unknown
			// number passes through as an undefined enum value.
			existingInstance.ActivatedLooptype = (SpriteAnimationLoop)input.ReadInt32();
			// The delay is read as a whole number and is stored in the order frame name, loop
			// type, delay.
			existingInstance.ReappearanceDelay = input.ReadInt32();

			return existingInstance;
		}
	}
}
