/*
 * PunkCollect interaction property that holds a handler, adds itself to its owner on construction
 * and is keyed by Interactions.PunkCollect.
 */
using Microsoft.Xna.Framework;
using Protein;

namespace Game
{
    public class PunkCollectInteractionProperty : InteractionProperty
	{
		#region Constructions
		public PunkCollectInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}
		public override ulong GetId ()
		{
            return Interactions.PunkCollect;
		}
		#endregion
	
	
		#region Properties
		public Delegate Execute;
		#endregion


		#region Delegate and Context
		/// <summary>
		/// Passed by ref, so values the handler writes into Out_Category and Out_Score reach the
		/// caller afterwards.
		/// </summary>
		public struct Context {
			public Vector2				PartnerMovement;
			public CollectableCategory	Out_Category;
			public int Out_Score;
		}
		
		public delegate void Delegate(InteractionObject sender, ref Context context);
		#endregion
	}
}
