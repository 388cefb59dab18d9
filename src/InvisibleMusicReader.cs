/*
 * Fills an InvisibleMusic object from content: the invisible base data, then the music name, the
 * loop flag, and the minimum and maximum volume as two singles, in that order.
 */
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Attributes;
using Color=Microsoft.Xna.Framework.Color;

namespace Game
{
	[GameObject("InvisibleMusic")]
	public partial class InvisibleMusic : InvisibleGameObject
	{
	}

    public class InvisibleMusicReader : ContentTypeReader<InvisibleMusic>
    {
        protected override InvisibleMusic Read(ContentReader input, InvisibleMusic existingInstance)
        {
            if (existingInstance == null)
            {
				existingInstance = new InvisibleMusic();
            }
            input.ReadRawObject<InvisibleGameObject>(existingInstance);
            // Each value is read by position, so this order must match the order in which the
            // content was written.
            existingInstance.MusicName = input.ReadString();
            existingInstance.Loop = input.ReadBoolean();

            existingInstance.MinVolume = input.ReadSingle();
            existingInstance.MaxVolume = input.ReadSingle();

            return existingInstance;
        }
    }
}
