/*
 * Declares an invisible object carrying jump and turn hints plus a jump force, and reads them from
 * content after the invisible base data: five booleans in declaration order, then the force as a
 * single.
 */
using Protein;
using Protein.Attributes;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework;

namespace Game
{
	[GameObject("AISuggestion")]
	public class InvisibleAISuggestion : InvisibleGameObject
	{
        public bool JumpLeft;
        public bool JumpLeftToPlayerAbove;
        public bool JumpRight;
        public bool JumpRightToPlayerAbove;
        public bool TurnToPlayer;

        /// <summary>
        /// 800 applies only to objects built without the reader, which replaces it.
        /// </summary>
        public float JumpForce = 800.0f;

        /// <summary>
        /// This override calls only the base reset and does not change the hint fields itself.
        /// </summary>
        public override void	Reset()
        {
            base.Reset();
        }

	}

    public class InvisibleAISuggestionReader : ContentTypeReader<InvisibleAISuggestion>
    {
        protected override InvisibleAISuggestion Read(ContentReader input, InvisibleAISuggestion existingInstance)
        {
            if (existingInstance == null)
            {
				existingInstance = new InvisibleAISuggestion();
            }
            input.ReadRawObject<InvisibleGameObject>(existingInstance);
             
            existingInstance.JumpLeft = input.ReadBoolean();
            existingInstance.JumpLeftToPlayerAbove = input.ReadBoolean();
            existingInstance.JumpRight = input.ReadBoolean();
            existingInstance.JumpRightToPlayerAbove = input.ReadBoolean();
            existingInstance.TurnToPlayer = input.ReadBoolean();

            existingInstance.JumpForce = input.ReadSingle();

            return existingInstance;
        }
    }
}
