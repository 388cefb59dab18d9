/*
 * Declares an enemy that adds a die frame name, a force and a gravity value to the EnemyBase data,
 * and reads them from content in that order after the base fields.
 */
using Protein;
using Protein.Attributes;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace Game
{
    [GameObject("JumpingEnemy")]
    public class JumpingEnemy : EnemyBase
    {
        #region Own Fields
        public HashString DieFrameName;
        /// <summary>
        /// The defaults of 32 here and 50 for Gravity apply only to objects built without the
        /// reader, which overwrites both.
        /// </summary>
        public float Force = 32.0f;
        #endregion
        public float Gravity = 50.0f;

    }

    public class JumpingEnemyReader : ContentTypeReader<JumpingEnemy>
    {
        protected override JumpingEnemy Read(ContentReader input, JumpingEnemy existingInstance)
        {
            if (existingInstance == null)
            {
                existingInstance = new JumpingEnemy();
            }
            input.ReadRawObject<EnemyBase>(existingInstance);
            existingInstance.DieFrameName = input.ReadObject<HashString>();
            existingInstance.Force = input.ReadSingle();
            existingInstance.Gravity = input.ReadSingle();

            return existingInstance;
        }
    }
}
