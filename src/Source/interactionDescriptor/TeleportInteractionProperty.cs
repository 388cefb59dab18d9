/*
 * Teleport interaction property that stores a handler and registers it on its owner on
 * construction. The handler fills a Context by ref and returns a bool.
 */
using Protein;
using Microsoft.Xna.Framework;

namespace Game
{
	public class TeleportInteractionProperty : InteractionProperty
	{
		#region Constructions
		public TeleportInteractionProperty(InteractionObject owner, Delegate theDelegate)
			: base(owner)
		{
			Execute = theDelegate;

			owner.AddProperty(this, true);
		}

		public override ulong GetId()
		{
			return Interactions.Teleport;
		}
		#endregion


		#region Delegate and Context
		public struct Context
		{
			public Vector2 Target;
			public Vector2 CameraOffset;
			public bool Transition;

			/// <summary>
			/// Transition is true here, whereas default(Context) has it false, so a context started
			/// from Empty and one from new differ in that field.
			/// </summary>
			public static readonly Context Empty = new Context
			{
				Target = Vector2.Zero,
				CameraOffset = Vector2.Zero,
				Transition = true
			};
		}

		public delegate bool Delegate(InteractionObject sender, ref Context context);
		#endregion

		#region Properties
		public Delegate Execute;
		#endregion
	}
}
