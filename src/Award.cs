/*
 * Holds one award's id and unlocked flag; the id selects the matching AwardInfo entry for display.
 */
using System.Xml.Serialization;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein;

namespace Game
{
    public sealed class Award
    {
        public Award(HashString id)
        {
            this.Id = id;
        }

        public HashString Id;
        public bool Unlocked;
    }
}
