/*
 * Content reader that adds the frame name, delay and loop mode used when the player enters, on top
 * of the generic-object data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Graphics;

namespace Game
{
	public class GenericObject2Reader : ContentTypeReader<GenericObject2>
	{
		protected override GenericObject2 Read(ContentReader input, GenericObject2 existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new GenericObject2();
			}
			// Going through the GenericObject reader means the collision flags and edges come
			// before these three fields.
			input.ReadRawObject<GenericObject>(existingInstance);

			existingInstance.PlayerEnterFrameName = input.ReadObject<HashString>();
			existingInstance.PlayerEnterDelay = input.ReadInt32();
			// Stored as an integer and cast to the loop enum without a range check.
			existingInstance.PlayerEnterLooptype = (SpriteAnimationLoop)input.ReadInt32();

			return existingInstance;
		}
	}
}
