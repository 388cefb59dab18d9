/*
 * Swing interaction property. The constructor stores a handler and registers it on its owner,
 * GetId supplies its key, and the handler fills a Context by ref and returns a bool.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
	public class SwingInteractionProperty : InteractionProperty
	{
		#region Constructions
		public SwingInteractionProperty (InteractionObject owner
		                               , Delegate theDelegate)
			:base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}
		
		public override ulong GetId ()
		{
			return Interactions.Swing;
		}
		#endregion


		#region Delegate and Context
        public struct Context
        {
            public Vector2 Position;
            public Vector2 Movement;
            public Vector2 HitPoint;
            public Vector2 Acceleration;

            public float RopePosition;
            public RopePhysic Rope;

            /// <summary>
            /// Clears the vectors and Rope but sets RopePosition to -1 rather than the 0 of
            /// default(Context), so a reset context and a new one differ there.
            /// </summary>
            public void Reset()
            {
                Position = Vector2.Zero;
                Movement = Vector2.Zero;
                HitPoint = Vector2.Zero;
                Acceleration = Vector2.Zero;
                Rope = null;
                RopePosition = -1.0f;
            }
        }
		
		public delegate bool Delegate(InteractionObject sender, ref Context context);
		#endregion
	
	
		#region Properties
		public Delegate Execute;
		#endregion
	}
}
