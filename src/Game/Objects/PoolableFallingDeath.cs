/*
 * A FallingDeath that marks itself Terminated after every Reset and Deactivate, and forwards
 * IPoolableGameObject.IsPooled to the base IsPooled.
 */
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
    
    // A FallingDeath object that can be spawned from a pool.
    public class PoolableFallingDeath : FallingDeath, IPoolableGameObject
    {
        // --------------------------------------------------
        
        public override void Reset()
        {
            base.Reset();
            
            // Set after base.Reset, so a reset or loop restart leaves the instance terminated
            // rather than idle.
            Terminated = true;
        }
        
        public override void Initialize()
        {
            base.Initialize();
        }
        
        public override void Deactivate()
        {
            base.Deactivate();
            
            // Whatever the loop setting, leaving the active set ends in termination.
            Terminated = true;
        }

        bool IPoolableGameObject.IsPooled
        {
            get
            {
                return base.IsPooled;
            }
            set
            {
                base.IsPooled = value;
            }
        }
    }
}
