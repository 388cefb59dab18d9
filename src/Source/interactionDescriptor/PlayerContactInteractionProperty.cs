/*
 * Player contact interaction property that stores a handler and registers it on its owner when
 * constructed.
 */
using System;
using Protein;

namespace Game
{
	public class PlayerContactInteractionProperty : InteractionProperty
	{
		#region Constructions
		public PlayerContactInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base(owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}
		public override ulong GetId()
		{
			return Interactions.PlayerContact;
		}

		#endregion
	
	
		#region Properties
		public Delegate Execute;
		#endregion


		#region Delegate and Context
		/// <summary>
		/// Enter is the first member, value 0, so default(Context) reports Enter.
		/// </summary>
		public enum Action
		{
			Enter,
			Contact,
			Leave
		}
		
		public struct Context
		{
			public Action Action;
			public bool ActionButtonPressed;
		}

		/// <summary>
		/// Context is passed by value, so changes the handler makes never reach the caller.
		/// </summary>
		public delegate void Delegate (InteractionObject sender, Context context);
		#endregion
	}
}
