using System;
using Protein;
using Protein.Attributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;


namespace Game
{
    /// <summary>
    /// The Powerup widget, must be subclass of DrawableGameObject
    /// </summary>
    [GameObject("Powerup")]
    public partial class Powerup : DrawableGameObject, IPaintPassableGameObject
    {
        /// <summary>
        /// The time when the item got collected
        /// </summary>
        [ReaderIgnore]
        public TimeSpan TimeStampCollided;

        /// <summary>
        /// The PaintPass
        /// </summary>
        [ReaderIgnore]
        public PaintPass Pass
        {
            get { return _passBase; }
            set
            {
                // UpdatePass runs after the field is set, so a new pass takes effect immediately.
                base._passBase = value;
                UpdatePass();
            }
        }
    }

    /// <summary>
    /// The Powerup Reader class, which can read the Powerup class from an binary format which is written
    /// by the Powerup Writer class
    /// </summary>
    public class PowerupReader : ContentTypeReader<Powerup>
    {
        /// <summary>
        /// Read the Powerup
        /// </summary>
        /// <returns>The Datatype of the Powerup</returns>
        protected override Powerup Read(ContentReader input, Powerup existingInstance)
        {
            // Without an instance to fill, a new one is created.
            if (existingInstance == null)
            {
                existingInstance = new Powerup();
            }
            // The read order must match the writer exactly: base object data, both frame names,
            // the type as Int32, then the trail.
            input.ReadRawObject<DrawableGameObject>(existingInstance);
            existingInstance.ActivatedFrameName = input.ReadObject<HashString>();
            existingInstance.CollectedFrameName = input.ReadObject<HashString>();
            // The integer is cast without a check, so unknown numbers become unnamed enum values.
            existingInstance.PowerupType = (PowerupTypes)input.ReadInt32();
            existingInstance.Trail = input.ReadObject<Trail>();
            return existingInstance;
        }
    }    
}
