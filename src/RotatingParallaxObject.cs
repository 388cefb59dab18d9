/*
 * Declares a drawable object with a rotation angle and a rate, and reads both from content after
 * the drawable base data.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.Attributes;
using Color = Microsoft.Xna.Framework.Color;

namespace Game
{
    [GameObject("RotatingParallaxObject")]
    public class RotatingParallaxObject : DrawableGameObject
    {
        [ReaderIgnore]
        public float Degree;

        /// <summary>
        /// The default of 1000/360, about 2.78, is replaced whenever the reader runs.
        /// </summary>
        public float DegreeMilliseconds = 1000f/360;
    }

    public class RotatingParallaxObjectReader : ContentTypeReader<RotatingParallaxObject>
    {
        protected override RotatingParallaxObject Read(ContentReader input, RotatingParallaxObject existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new RotatingParallaxObject();
            }
            input.ReadRawObject<DrawableGameObject>(existingInstance);
            // Degree is marked ReaderIgnore, yet this reader still reads a single for it right
            // after the base data, so the content must hold it in that place.
            existingInstance.Degree = input.ReadSingle();
            existingInstance.DegreeMilliseconds = input.ReadSingle();

            return existingInstance;
        }
    }
}
