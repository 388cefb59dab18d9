/*
 * Transport interaction property that keeps a handler and registers it on its owner at
 * construction. The handler gets a Context by value and returns a Vector2.
 */
using System;
using Protein;
using Microsoft.Xna.Framework;

namespace Game
{
	public class TransportInteractionProperty : InteractionProperty
	{
		#region Constructions
		public TransportInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty (this, true);
		}
		public override ulong GetId ()
		{
			return Interactions.Transport;
		}
		#endregion


		#region Properties
		public Delegate Execute;
		#endregion

		#region Classes
		public enum Action
		{
			/// <summary>
			/// None is 0, so default(Context) carries Action.None.
			/// </summary>
			None = 0,
			Enter,
			Transport,
			Leave
		}

		public struct Context
		{
			public Action Action;
		}

		public delegate Vector2 Delegate (InteractionObject sender, Context context);
		#endregion
	}
}
