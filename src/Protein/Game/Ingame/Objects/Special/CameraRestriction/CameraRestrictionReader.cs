/*
 * Content reader that builds a CameraRestriction purely from invisible-block data; it has no
 * fields of its own in the stream.
 */
using Microsoft.Xna.Framework.Content;
using Protein;

namespace Game
{
	public class CameraRestrictionReader : ContentTypeReader<CameraRestriction>
	{
		protected override CameraRestriction Read(ContentReader input, CameraRestriction existingInstance)
		{
			if(existingInstance == null) {
				existingInstance = new CameraRestriction();
			}
			// Everything comes from the InvisibleBlock reader, so this type's asset layout is the
			// same as a block's.
			input.ReadRawObject<InvisibleBlock>(existingInstance);

			return existingInstance;
		}
	}
}
