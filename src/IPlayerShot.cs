using Microsoft.Xna.Framework;

using Protein;





namespace Game
{
    public interface IPlayerShot
    {
        /// <summary>
        /// Fires a shot to position with impulse.
        /// </summary>
        void Fire(Vector2 position, Vector2 force);
    }
}
