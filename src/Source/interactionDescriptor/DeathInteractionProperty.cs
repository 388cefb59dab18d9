/*
 * Death interaction property plus CheckDeath, which runs the handler of every collision partner
 * that carries a death property and merges the outcomes into one Context.
 */
using System;
using Protein;
using Microsoft.Xna.Framework;

namespace Game
{
	public class DeathInteractionProperty : InteractionProperty
	{
		#region Constructions
		public DeathInteractionProperty (InteractionObject owner, Delegate theDelegate)
			: base (owner)
		{
			Execute = theDelegate;

			owner.AddProperty (this, true);
		}
		public override ulong GetId ()
		{
			return Interactions.Death;
		}
		#endregion



		#region DeathChecker

		/// <summary>
		/// Returns true when the checked object has the Death ability and at least one partner has
		/// a death property; otherwise it returns false with resultContext left Empty.
		/// </summary>
		public static bool CheckDeath(InteractionObject interaction,
                                        CollisionQueryResult<InteractionObject> interactionResult,
		                              ref Context resultContext)
		{
			// Cleared first so that a false return never leaves flags from a previous call.
			resultContext = Context.Empty;

			if (interaction.HasAbility(Interactions.Death)) {
				bool hasResult = false;
				for (int index=0; index<interactionResult.Count; ++index) {
				var obj = interactionResult[index];
					var prop = obj.GetProperty(Interactions.Death);
					if (prop != null) {
						// A fresh context per partner keeps one handler's flags out of the next.
						// Kill and stun flags are OR-ed, so one partner setting a flag sets it in
						// the result.
						Context context = new Context();

						var death = (DeathInteractionProperty)prop;
						// The handler receives the checked object as sender, not the partner that
						// owns the property.
						death.Execute(interaction, ref context);

						if (context.KillPlayer) {
							resultContext.KillPlayer = true;
						}
						if (context.KillEnemy) {
							resultContext.KillEnemy = true;
						}
                        if (context.StunPlayer) {
                            resultContext.StunPlayer = true;
                        }

						// Movement is overwritten, not merged: with two partners, the last one in
						// result order wins.
						resultContext.Movement = context.Movement;

						hasResult = true;
					}
				}

				return hasResult;
			}

			return false;
		}
		#endregion

		#region Properties
		public Delegate Execute;
		#endregion

		#region Delegate and Context
		public struct Context
		{
            public bool StunPlayer, KillPlayer, KillEnemy;
            public Vector2 Movement;

			public static readonly Context Empty = new Context { 
                StunPlayer = false,
				KillPlayer = false,
				KillEnemy = false,
				Movement = Vector2.Zero
			};
		}
		
		public delegate void Delegate (InteractionObject sender, ref Context context);
		#endregion
	}
}
