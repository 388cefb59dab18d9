/*
 * Player fight interaction property that holds a handler, adds itself to its owner on construction
 * and is keyed by Interactions.PlayerFight.
 */
using Protein;
using Microsoft.Xna.Framework;

namespace Game
{
	public class PlayerFightInteractionProperty : InteractionProperty
	{
		#region Constructions
		public PlayerFightInteractionProperty (InteractionObject owner
		                                      , Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty (this, true);
		}
		
		public override ulong GetId ()
		{
			return Interactions.PlayerFight;
		}
		#endregion


		#region Delegate and Context
		/// <summary>
		/// Passed by ref, so a handler can rewrite PartnerMovement and the caller sees the result.
		/// </summary>
		public struct Context
		{
			public Vector2 PartnerMovement;
		}
		
		public delegate void Delegate (InteractionObject sender, ref Context context);
		#endregion


		#region Properties
		public Delegate Execute;
		#endregion
	}
}
