/*
 * Declares an invisible object with two kill flags and reads both from content, the player flag
 * first, after the invisible base data.
 */
using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Attributes;
using Color=Microsoft.Xna.Framework.Color;

namespace Game
{
	[GameObject("InvisibleDeath")]
	public class InvisibleDeath : InvisibleGameObject
	{
		/// <summary>
		/// True for players and false for enemies hold only until the reader overwrites both.
		/// </summary>
		public bool KillPlayer = true;
		public bool KillEnemy = false;

	}

    public class InvisibleDeathReader : ContentTypeReader<InvisibleDeath>
    {
        protected override InvisibleDeath Read(ContentReader input, InvisibleDeath existingInstance)
        {
            if (existingInstance == null)
            {
				existingInstance = new InvisibleDeath();
            }
            input.ReadRawObject<InvisibleGameObject>(existingInstance);
            existingInstance.KillPlayer = input.ReadBoolean();
            existingInstance.KillEnemy = input.ReadBoolean();

            return existingInstance;
        }
    }
}
