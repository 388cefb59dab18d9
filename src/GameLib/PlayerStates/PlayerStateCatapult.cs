using Microsoft.Xna.Framework;
using Protein;

namespace Game {
	/// <summary>
	///  This is the player catapult state class implementation
	/// </summary>
	public class PlayerStateCatapult : PlayerBaseState {
		/// <summary>
		///  This class contains activation data members
		/// </summary>
		public class ActivateData {
			/// <summary>
			///  Bounce velocity
			/// </summary>
			public Vector2 Acceleration {
				get;
				set;
			}

			/// <summary>
			///  This function resets all members to their default values
			/// </summary>
			public void Reset() {
				Acceleration = Vector2.Zero;
			}
		}
		/// <summary>
		///  Initialize object
		/// </summary>
		public PlayerStateCatapult ( Player owner, string name, PlayerStateDef def1, PlayerStateDef def2 ) : base ( owner, name, def1, def2 ) {
		}

		/// <summary>
		///  Activate state
		/// </summary>
		public override void Activate ( object data ) {
			base.Activate( data );

			// data must be a non-null ActivateData. Anything else leaves d null, and
			// d.Acceleration then throws.
			ActivateData d = data as ActivateData;

			Movement = Vector2.Zero;
			Acceleration = d.Acceleration;

			// Contacts from the previous state are cleared so the first Update does not act on
			// them.
			CollisionResult.Clear();
			InteractionResult.Clear();
		}

		/// <summary>
		///  Deactivate state
		/// </summary>
		public override void Deactivate () {
			base.Deactivate();
		}

		/// <summary>
		///  Update state
		/// </summary>
		public override void Update ( GameTime gameTime ) {
			base.Update( gameTime );

			// simulate velocity
			Acceleration += new Vector2(0.0f, Balancing.JumpGravity * gameTime.ElapsedGameSeconds());
			// Positive Y is downward here. Landing while falling switches to brake; hitting a
			// ceiling while rising, or a side wall, switches to jumpfall. Side hits also zero the
			// velocity.
			if (Acceleration.Y > 0.0f && CollisionResult.Bottom == true) {
				StateHandler.Switch("brake", null);
				return;
			};
			if (Acceleration.Y < 0.0f && CollisionResult.Top == true) {
				JumpfallDataCache.JumpFallBalancing(false);
				StateHandler.Switch("jumpfall", null);
				return;
			};
			if (CollisionResult.Left == true || CollisionResult.Right == true ) {
				Acceleration = Vector2.Zero;
				JumpfallDataCache.JumpFallBalancing(true);
				StateHandler.Switch("jumpfall", null);
				return;
			}

			// call glide state when pressing glide
			if ( Movement.Y > 0 && Input.GetPressed("glide") ) {
				SwitchState("glide");
				return;
			}

			SimulateBrake( gameTime, false, Balancing.JumpDeceleration, float.PositiveInfinity );


		}
	} // PlayerStateCatapult
}
