/*
 * Declares a grind-trail object that only accepts physic trails, and reads it from content: the
 * GameObject base data, then trail, frame name, tint, a leave flag, three paint modes stored as
 * ints and a tint-layer flag.
 */
using Protein;
using Protein.Attributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;

namespace Game
{
    [GameObject("GrindTrail")]
    public partial class GrindTrailObject : GameObject
    {
        protected override bool ValidateTrail(Trail trail)
        {
            // Any other trail type, and null, is rejected, since the is test is false for both.
            return trail is PhysicTrail;
        }
    }

    public class GrindTrailObjectReader : ContentTypeReader<GrindTrailObject>
    {
        protected override GrindTrailObject Read(ContentReader input, GrindTrailObject existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new GrindTrailObject();
            }
            input.ReadRawObject<GameObject>(existingInstance);
            existingInstance.Trail = input.ReadObject<PhysicTrail>();
            existingInstance.FrameName = input.ReadObject<HashString>();
            existingInstance.Tint = input.ReadVector4();
            existingInstance.SupportLeave = input.ReadBoolean();
            // The three modes are cast straight from ints to their enum types, so the content must
            // hold values those enums define.
            existingInstance.Blending = (PaintBlendMode)input.ReadInt32();
            existingInstance.DepthStencilMode = (PaintDepthStencilMode)input.ReadInt32();
            existingInstance.SamplerMode = (PaintSamplerStateMode)input.ReadInt32();
            existingInstance.TintLayer = input.ReadBoolean();

            return existingInstance;
        }
    }
}
