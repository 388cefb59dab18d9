/*
 * Grind interaction property. The constructor stores a handler and registers it on its owner,
 * GetId supplies the lookup key, and the handler takes a Context by ref and returns a bool.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
	public class GrindInteractionProperty : InteractionProperty
	{
		#region Constructions
		public GrindInteractionProperty (InteractionObject owner
		                               , Delegate theDelegate)
			:base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}
		
		public override ulong GetId ()
		{
			return Interactions.Grind;
		}
		#endregion


		#region Delegate and Context

        public struct Context
        {
            public Vector2 In_Position;
            public Vector2 In_Movement;
            public Vector2 In_Acceleration;

            public Vector2 Out_HitPoint;
            public Vector2 Out_Direction;
            public Vector2 Out_Normal;
            public PhysicTrail Out_Trail;
			
			public bool Out_SupportLeave;

            /// <summary>
            /// Zeroes every vector and clears Out_Trail, but sets Out_SupportLeave to true, whereas
            /// default(Context) has it false. A context from Reset and one from new therefore
            /// differ in that field.
            /// </summary>
            public void Reset()
            {
                In_Position = Vector2.Zero;
                In_Movement = Vector2.Zero;
                Out_HitPoint = Vector2.Zero;
                Out_Direction = Vector2.Zero;
				Out_Normal = Vector2.Zero;
                In_Acceleration = Vector2.Zero;
                Out_Trail = null;
                Out_SupportLeave = true;
            }
        }
		
		public delegate bool Delegate(InteractionObject sender, ref Context context);
		#endregion
	
	
		#region Properties
		public Delegate Execute;
		#endregion
	}
}
