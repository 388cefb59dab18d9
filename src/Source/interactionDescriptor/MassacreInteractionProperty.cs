/*
 * Massacre interaction property that keeps a handler, registers itself on its owner on
 * construction and is keyed by Interactions.Massacre.
 */
using System;
using Protein;

namespace Game
{
	public class MassacreInteractionProperty : InteractionProperty
	{
		#region Constructions
		public MassacreInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base(owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}
		public override ulong GetId()
		{
			return Interactions.Massacre;
		}

		#endregion
	
	
		#region Properties
		public Delegate Execute;
		#endregion


		#region Delegate and Context
		/// <summary>
		/// Gets only the sender, and nothing is returned to the caller.
		/// </summary>
		public delegate void Delegate (InteractionObject sender);
		#endregion
	}
}
