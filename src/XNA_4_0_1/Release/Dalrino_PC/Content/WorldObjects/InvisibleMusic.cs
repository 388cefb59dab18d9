using Microsoft.Xna.Framework.Content;
using Protein;
using Protein.Attributes;
using Color=Microsoft.Xna.Framework.Color;

namespace Game
{
	[GameObject("InvisibleMusic")]
	public class InvisibleMusic : InvisibleGameObject
	{
		public string MusicName = "";
		public bool Loop = true;
        public float MinVolume = 0.0f;
        public float MaxVolume = 1.0f;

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
            existingInstance.MusicName = input.ReadString();
            existingInstance.Loop = input.ReadBoolean();

            existingInstance.MinVolume = input.ReadSingle();
            existingInstance.MaxVolume = input.ReadSingle();

            return existingInstance;
        }
    }
}
