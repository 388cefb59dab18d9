/*
 * Burn interaction property that keeps a handler and registers itself on its owner when
 * constructed, found later under Interactions.Burn.
 */
using System;
using Protein;

namespace Game
{
	public class BurnInteractionProperty : InteractionProperty
	{
		#region Constructions
		public BurnInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;
			
			owner.AddProperty (this, true);
		}
		
		public override ulong GetId ()
		{
			return Interactions.Burn;
		}
		#endregion
		
		
		#region Properties
		public Delegate Execute;
		#endregion
		
		
		#region Delegate and Context
		/// <summary>
		/// Takes only the sender, so no context or result flows back to the caller.
		/// </summary>
		public delegate void Delegate (InteractionObject sender);
		#endregion
	}
}
