/*
 * Describes an AI suggestion interaction. The constructor stores a handler and registers itself on
 * its owner, and GetId supplies the key under which the owner finds it. Handlers fill a Context by
 * ref.
 */
using System;
using Protein;
using Microsoft.Xna.Framework;

namespace Game
{
	public class AISuggestionInteractionProperty : InteractionProperty
	{
		#region Constructions
		public AISuggestionInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;
			
			owner.AddProperty (this, true);
		}
		
		public override ulong GetId ()
		{
			return Interactions.AISuggestion;
		}

		#endregion
		
		public Delegate Execute;

		#region Delegate and Context
		public struct Context
		{
			public SuggestionType Suggestion;
			public float JumpForce;

			public void Reset()
			{
				Suggestion = SuggestionType.None;
				JumpForce = 0.0f;
			}
		}
		
		public delegate void Delegate(InteractionObject sender, ref Context context);
		#endregion
		
		#region Enums
		/// <summary>
		/// Flags, so values combine bitwise: JumpLeft | TurnToPlayer is 0x11.
		/// </summary>
		[Flags]
		public enum SuggestionType
		{
			None = 0,
			JumpLeft = 0x01,
			JumpRight = 0x02,
			JumpLeftToPlayerAbove = 0x04,
			JumpRightToPlayerAbove = 0x08,
			TurnToPlayer = 0x10
		}
		#endregion
	}
}
