namespace Game
{
    using Protein;
    using Microsoft.Xna.Framework;
    using System.Linq.Expressions;
    using System.Xml.Serialization;
    using System.Linq;
    using Microsoft.Xna.Framework.Input;
    using Microsoft.Xna.Framework.Content;
    using Microsoft.Xna.Framework.Graphics;
    using Microsoft.Xna.Framework.Audio;
    using Microsoft.Xna.Framework.GamerServices;
    using Microsoft.Xna.Framework.Net;
    using Microsoft.Xna.Framework.Media;
    
    // Store bonus-object data e.g. the number of collectibles to spawn when activated.
    // We need to store these data anytime creating a checkpoint.
    // We can't just store the bonus-object state as this will prevent the user from
    // retrieving bonus items.
    internal class SnapshotData
    {
        // --------------------------------------------------
        // PUBLIC PROPERTIES
        // --------------------------------------------------
        
        public int BonusCount { get; set; }
    }
}
