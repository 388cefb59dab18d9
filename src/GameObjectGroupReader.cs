/*
 * Loads a GameObjectGroup from content by filling the supplied instance, or a new one, with only
 * the InvisibleGameObject base data, as the group adds no serialized fields.
 */
using Protein;
using Protein.Attributes;
using Microsoft.Xna.Framework.Content;

namespace Game
{
	public partial class GameObjectGroup : InvisibleGameObject
	{
	}

	public class GameObjectGroupReader : ContentTypeReader<GameObjectGroup>
    {
        protected override GameObjectGroup Read(ContentReader input, GameObjectGroup existingInstance)
        {
            if (existingInstance == null)
            {
				existingInstance = new GameObjectGroup();
            }
            input.ReadRawObject<InvisibleGameObject>(existingInstance);
            return existingInstance;
        }
    }
}
