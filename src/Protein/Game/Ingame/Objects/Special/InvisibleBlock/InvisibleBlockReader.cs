/*
 * Content reader for invisible blocks. It adds the collision edges and the two wall flags after
 * the invisible-object data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;

namespace Game
{
	public class InvisibleBlockReader : ContentTypeReader<InvisibleBlock>
	{
		protected override InvisibleBlock Read(ContentReader input, InvisibleBlock existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new InvisibleBlock();
			}
			input.ReadRawObject<InvisibleGameObject>(existingInstance);
			
			// Here the edges come before the flags, the reverse of the GenericObject layout, so
			// the two formats are not interchangeable.
			existingInstance.CollisionEdges = input.ReadObject<CollisionEdge>();
			// The wall-jump flag is read before the wall-slide flag, matching the order they were
			// written in.
			existingInstance.SupportWalljump = input.ReadBoolean();
			existingInstance.SupportWallslide = input.ReadBoolean();
			
			return existingInstance;
		}
	}
}
