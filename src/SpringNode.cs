/*
 * Mutable value type holding a node's position, velocity, mass and extra mass.
 */
using Microsoft.Xna.Framework;

namespace Game
{
    public struct SpringNode
    {
        public Vector2 Position;
        public Vector2 Velocity;
        public float Mass;
        public float ExtraMass;
    }
}
