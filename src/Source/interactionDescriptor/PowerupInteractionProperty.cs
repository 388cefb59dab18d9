/*
 * Powerup interaction property that holds a handler, registers it on its owner at construction and
 * is keyed by Interactions.Powerup.
 */
using Protein;

namespace Game
{
	public class PowerupInteractionProperty : InteractionProperty
	{
		#region Constructions
		public PowerupInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base(owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}
		public override ulong GetId ()
		{
			return Interactions.Powerup;
		}
		#endregion
	
	
		#region Properties
		public Delegate Execute;
		#endregion


		#region Delegate and Context
		/// <summary>
		/// The handler's answer is the PowerupTypes value it returns to the caller.
		/// </summary>
		public delegate PowerupTypes Delegate (InteractionObject sender);
		#endregion
	}
}
