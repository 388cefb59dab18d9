using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Protein;
using Protein.ComponentModel;
using Protein.Diagnostics;
using Protein.Graphics;
using Protein.TweenFunctions;
using Game;

namespace Game
{
    /// <summary>
    /// Spring-mass simulation of a rope.
    /// </summary>
    public class RopePhysic
    {
        /// <summary>
        /// Length between each node in the rope
        /// </summary>
        float SegmentLength;

        // Energy lenet for the rope
        public float EnergyLoss { get; set; }

        // K-section of the rope
        public float KCoeff { get; set; }

        // Mass of the segmets
        public float Mass { get; set; }

        // Set/Get the position of the anchor node in the rope
        public Vector2 Anchor
        {
            get
            {
                // The anchor is node 0. Init must have run before this is read or set.
                return Nodes[0].Position;
            }
            set
            {
                Nodes[0].Position = value;
            }
        }

        public float Gravity
        {
            get;
            set;
        }

        // Nodes in the rope physic system
        SpringNode[] Nodes;

        private Vector2[] Forces;           

        /// <summary>
        /// Range in world-space of this rope
        /// </summary>
        public RectangleF Bounds
        {
            get; private set;
        }

        /// <summary>
        /// Number of nodes
        /// </summary>
        [Browsable( false )]
        public int Count
        {
            get; private set;
        }

        /// <summary>
        /// Getter of the node position
        /// </summary>
        /// <param name="index">index of the node</param>
        [Browsable(false)]
        public Vector2 this[int index]
        {
            get
            {
                return Nodes[index].Position;
            }
        }

        /// <summary>
        /// Inits physics properties to default values
        /// </summary>
        public RopePhysic()
        {
            KCoeff = 1500.0f;
            Gravity = 2500.0f;
            EnergyLoss = 0.96f;
            Mass = 1.0f;
        }

        /// <summary>
        /// Init a physic rope hanging from an attachment
        /// </summary>
        /// <param name="anchorA">Position of the attachment</param>
        /// <param name="length">Length of the rope</param>
        /// <param name="segmentLength">Length of a single segment</param>
        public void Init( Vector2 anchorA, float length, float segmentLength )
        {
            SegmentLength = segmentLength;
            // Node count is length over segment length, rounded to nearest. 400 / 30 = 13.33 gives
            // 13.
            Count = (int)( 0.5f + length / SegmentLength );
            Nodes = new SpringNode[Count];
            Forces = new Vector2[Count];

            for ( int i = 0; i < Nodes.Length; i++ )
            {
                // Init the position where it should be
                Nodes[i].Position = anchorA + Vector2.UnitX * SegmentLength * i;

                // There's no velocity
                Nodes[i].Velocity = Vector2.Zero;

                // Set the mass of the system
                Nodes[i].Mass = Mass;

                // Reset the force in the Forces list
                Forces[i] = Vector2.Zero;
            }
        }

        /// <summary>
        /// Updates this instance
        /// </summary>
        /// <param name="gameTime"></param>
        public void Update( GameTime gameTime )
        {
            float dt = gameTime.ElapsedGameSeconds();            

            // Move the all nodes that are not the anchor
            for ( int i = 1; i < Nodes.Length; i++ )
            {
                Vector2 f = Vector2.Zero;
                // Each non-anchor node is pulled by its previous neighbour and, unless it is the
                // last node, by its next one.
                f += ComputeForce( i - 1, i );
                if ( i < Nodes.Length - 1 )
                {
                    f += ComputeForce( i + 1, i );
                }
                // This adds to whatever Impulse already stored since the last step.
                Forces[i] += f;
            }

            var tmin = new Vector2( float.MaxValue, float.MaxValue );
            var tmax = new Vector2( float.MinValue, float.MinValue );

            // The anchor's accumulated force, including impulses, is discarded, so springs never
            // pull node 0.
            Forces[0] = Vector2.Zero;
            for ( int i = 0; i < Nodes.Length; i++ )
            {
                // Extra mass from AddMass slows the response for this step only. It is cleared
                // below.
                Nodes[i].Velocity += Forces[i] / ( Nodes[i].Mass + Nodes[i].ExtraMass ) * dt;
                // Damping is applied per step, not per second. At 60 steps a second, 0.96 leaves
                // about 9% of velocity after one second.
                Nodes[i].Velocity *= EnergyLoss;
                // Gravity is added as a constant downward velocity, not an acceleration. Each node
                // moves 2500 * dt per step.
                Nodes[i].Position += ( Nodes[i].Velocity + Vector2.UnitY * Gravity ) * dt;

                tmin = Vector2.Min( tmin, Nodes[i].Position );
                tmax = Vector2.Max( tmax, Nodes[i].Position );

                // Forces and extra mass are cleared after use, so impulses and masses must be
                // re-applied before each step.
                Forces[i] = Vector2.Zero;
                Nodes[i].ExtraMass = 0;
            }

            // Bounds cover all nodes plus 16 units of padding on every side.
            Bounds = new RectangleF( tmin.X - 16f, tmin.Y - 16f, tmax.X - tmin.X + 32f, tmax.Y - tmin.Y + 32f );
        }

        private Vector2 ComputeForce( int indexA, int indexB )
        {
            SpringNode a = Nodes[indexA];
            SpringNode b = Nodes[indexB];
            Vector2 diff = b.Position - a.Position;
            float dist = diff.Length();
            // Near-coincident nodes give no force, which avoids dividing by a zero length.
            if ( dist < 0.001f )
            {
                return Vector2.Zero;
            }
            // Hooke's law. With rest length 30 and a distance of 40, the force on node B is 10 *
            // 1500 = 15000 toward node A. A compressed spring pushes away.
            Vector2 normalized = -( diff / dist );
            float enlarged = dist - SegmentLength;
            float modif = enlarged * KCoeff;
            return normalized * modif;
        }

        public void Impulse( int index, Vector2 force )
        {
            // The impulse is stored until the next Update and then cleared. Impulses on index 0
            // are dropped.
            Forces[index] += force;
        }

        public void AddMass( float pos, float mass )
        {
            // pos is a fraction along the rope and must be in [0, 1). Multiplied by Count, pos 1
            // would index past the last node.
            int i = (int)( pos * Count );
            Nodes[i].ExtraMass += mass;
        }

        public void Impulse( float pos, Vector2 force )
        {
            // The same mapping and [0, 1) range as AddMass. With 13 nodes, pos 0.5 targets node 6.
            int i = (int)( pos * Count );
            Forces[i] += force;
        }

        public void DrawDiagnostics()
        {
            for ( int i = 1; i < Nodes.Length; i++ )
            {
                Vector2 p0 = Nodes[i - 1].Position;
                Vector2 p1 = Nodes[i].Position;

                Painter.DrawLine( PaintJobTransformMode.World, p0, p1, 0.1f, Color.White, Passes.Diagnostics );
                Painter.DrawPoint( PaintJobTransformMode.World, p0, 4, 0.1f, Color.Blue, Passes.Diagnostics );
                Painter.DrawPoint( PaintJobTransformMode.World, p1, 4, 0.1f, Color.Blue, Passes.Diagnostics );
            }

            Painter.DrawRectangleOutline( PaintJobTransformMode.World, Bounds, 0.1f, Color.Red, Passes.Diagnostics );
        }

        /// <summary>
        /// The segment intersection point and a position along the rope. A miss leaves Hit zero and
        /// Position -1.
        /// </summary>
        public struct HitInfo
        {
            public Vector2 Hit;
            public float Position;
        }

        public bool Intersects( Vector2 p0, Vector2 p1, ref HitInfo hitInfo )
        {
            for ( int i = 0; i < Nodes.Length - 1; i++ )
            {
                if ( Math2.LineLineIntersection( Nodes[i].Position, Nodes[i + 1].Position,
                    p0, p1, ref hitInfo.Hit ) )
                {
                    hitInfo.Position = 0.3f;
                    return true;
                }
            }

            // On a miss the result is overwritten with a zero hit and position -1.
            hitInfo.Hit = Vector2.Zero;
            hitInfo.Position = -1;
            return false;
        }

        public Vector2 FromLocal( float pos )
        {
            // pos is scaled to the segment range and split into a node index and a fraction. With
            // 13 nodes, 0.5 gives 6.0, which is node 6 exactly. pos must stay below 1 so index + 1
            // exists.
            pos *= Count - 1;
            int index;
            float local;
            pos.Split( out index, out local );

            return Vector2.Lerp( Nodes[index].Position, Nodes[index + 1].Position, local );
        }
    }
}
