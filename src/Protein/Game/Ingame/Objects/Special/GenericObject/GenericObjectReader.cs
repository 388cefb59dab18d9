/*
 * Content reader for generic objects. It reads three flags for collision and wall behaviour, then
 * the collision edges, after the drawable-object data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;

namespace Game
{
	public class GenericObjectReader : ContentTypeReader<GenericObject>
	{
		protected override GenericObject Read(ContentReader input, GenericObject existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new GenericObject();
			}
			input.ReadRawObject<DrawableGameObject>(existingInstance);

			// The three flags follow in a fixed order: collidable, wall jump, wall slide.
			existingInstance.Collidable = input.ReadBoolean();
			existingInstance.SupportWalljump = input.ReadBoolean();
			existingInstance.SupportWallslide = input.ReadBoolean();
			
			// Read as a complete object last, so it replaces whatever edges the instance held
			// before.
			existingInstance.CollisionEdges = input.ReadObject<CollisionEdge>();

			return existingInstance;
		}
	}
}
