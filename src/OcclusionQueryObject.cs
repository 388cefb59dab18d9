using Protein;
using Protein.Attributes;
using Color=Microsoft.Xna.Framework.Color;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein.Effects;

namespace Game
{
#if PC
    [ReaderDependency("Art/Main/Shader/OcclusionQuery.cso")]
#else
    [ReaderDependency("Art/Main/Shader/OcclusionQuery.xnb")]
#endif
    [ReaderDependency("Art/Main/Shader/OcclusionQuery.fx")]
	[GameObject("OcclusionQuery")]
	public class OcclusionQueryObject : DrawableGameObject
	{
		public Effect Effect = Effect.Resources["shader@occlusionquery"];
		public byte[] Mask = new byte[(int)(PaintPass.PassCount)];
		public Vector2 OcclusionSize = Vector2.One;
	}

    public class OcclusionQueryObjectReader : ContentTypeReader<OcclusionQueryObject>
    {
        protected override OcclusionQueryObject Read(ContentReader input, OcclusionQueryObject existingInstance)
        {
            if (existingInstance == null)
            {
				existingInstance = new OcclusionQueryObject();
            }
			input.ReadRawObject<DrawableGameObject>(existingInstance);

            existingInstance.OcclusionSize = input.ReadVector2();
            return existingInstance;
        }
    }
}
