/*
 * Space warp interaction property that stores a handler and registers it on its owner when
 * constructed, keyed by Interactions.SpaceWarp.
 */
using Protein;

namespace Game
{
	public class SpaceWarpInteractionProperty : InteractionProperty
	{
		#region Constructions
		public SpaceWarpInteractionProperty (InteractionObject owner
		                                      , Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty (this, true);
		}
		
		public override ulong GetId ()
		{
			return Interactions.SpaceWarp;
		}
		#endregion


		#region Delegate and Context
		public struct Context {
			public bool IsWarpButtonPressed { get; set; }
		}
		
		/// <summary>
		/// Context goes by value, so the handler only reads IsWarpButtonPressed and any change
		/// stays local.
		/// </summary>
		public delegate void Delegate(InteractionObject sender, Context context);
		#endregion

		#region Properties
		public Delegate Execute;
		#endregion
	}
}
