/*
 * Bounce interaction property that stores a handler, registers itself on its owner at construction
 * and reports Interactions.Bounce as its key.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
	public class BounceInteractionProperty : InteractionProperty
	{
		#region Constructions
		public BounceInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}

		public override ulong GetId ()
		{
			return Interactions.Bounce;
		}
		#endregion
	
		#region Properties
		public Delegate Execute;
		#endregion


		#region Delegate and Context
		/// <summary>
		/// Passed by ref, so a handler can change Force and the caller sees the new value.
		/// </summary>
		public struct Context
		{
			public float Force;
		}

		public delegate void Delegate(InteractionObject sender, ref Context context);
		#endregion
	}
}
